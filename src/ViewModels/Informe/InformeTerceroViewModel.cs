/*
 * Shows the summary report for a third party, whose ResultadoLocalizador arrives through the
 * "ResultadoLocalizador" navigation query. Setting Resultado sets the page title. CargarInforme
 * then fetches the report HTML through InformeHelper.TraerInforme, using the result's Denominacion
 * and Documento, and refreshes the Localizador badge from the session's credits.
 * VerInformeCompleto hands the full PDF report for the same Documento to InformeHelper. Errors
 * become alerts. A daily-limit or unexpected error while loading goes back, and an expired session
 * clears session data and goes to login.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Models.Localizador;
using TalsaVan.Mobile.App.Services.Dispositivo;
using TalsaVan.Mobile.App.Services.Pelvelix.Informe;
using TalsaVan.Mobile.App.Services.Pdf;
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;

namespace TalsaVan.Mobile.App.ViewModels.Informe;

[QueryProperty(nameof(Resultado), "ResultadoLocalizador")]
public partial class InformeTerceroViewModel : BaseViewModel
{
	#region Campos

	private readonly InformeService informeService;
	private readonly DispositivoService dispositivoService;
	private readonly PdfService pdfService;

	[ObservableProperty]
	private ResultadoLocalizador resultado;

	[ObservableProperty]
	private HtmlWebViewSource contenidoHtml;

	#endregion

	#region Metodos

	public InformeTerceroViewModel(InformeService informeService, DispositivoService dispositivoService, PdfService pdfService)
	{
		this.informeService = informeService;
		this.dispositivoService = dispositivoService;
		this.pdfService = pdfService;
		ContenidoHtml = new HtmlWebViewSource();
	}

	/// <summary>
	/// Called by the generated Resultado setter, including when the query property assigns it, so
	/// the title follows the selected person's formatted document.
	/// </summary>
	partial void OnResultadoChanged(ResultadoLocalizador value)
	{
		Title = value.DocumentoFormateado;
	}

	public async Task CargarInforme()
	{
		try
		{
			// Once HTML is present, later calls return without fetching again. Only an empty view
			// triggers a request.
			if (!string.IsNullOrWhiteSpace(ContenidoHtml.Html))
			{
				return;
			}

			IsBusy = true;

			var contenido = await InformeHelper.TraerInforme(informeService, dispositivoService, Resultado.Denominacion, Resultado.Documento);
			// Runs only after TraerInforme succeeds, so the badge reflects App.Sesion.Creditos as
			// it stands after the fetch.
			BadgeManager.ChangeValue(ShellTemplate.Localizador, App.Sesion.Creditos);

			// The HTML is written into the existing HtmlWebViewSource created in the constructor
			// rather than into a new instance.
			ContenidoHtml.Html = contenido;
		}
		catch (SinInternetException exception)
		{
			// The view stays open with empty HTML, so a later CargarInforme call will try the
			// fetch again.
			await DisplayHelper.DisplayAlert(exception);
		}
		catch (LimiteUsoDiarioException exception)
		{
			await DisplayHelper.DisplayAlert("Has llegado al límite de consultas realizadas de Informes de Terceros. Por favor, intentá nuevamente luego de cumplidas 24 hs.");
			// Unlike the no-connection case, the page is left because there is nothing to show.
			await Navegacion.VolverAtras();
		}
		catch (SesionVencidaException exception)
		{
			await DisplayHelper.DisplayAlert(exception, "Sesión vencida");
			App.Sesion.LimpiarDatos();
			await Navegacion.IrALogin();
		}
		catch (Exception exception)
		{
			await DisplayHelper.DisplayAlert("Ocurrió un error al buscar el informe.");
			await Navegacion.VolverAtras();
		}
		finally
		{
			IsBusy = false;
		}
	}

	[RelayCommand]
	private async Task VerInformeCompleto()
	{
		try
		{
			IsBusy = true;
			// The document comes from Resultado, so this requires the query property to have been
			// set.
			await InformeHelper.VerInformeCompleto(Resultado.Documento, informeService, pdfService);
		}
		catch (LimiteUsoDiarioException exception)
		{
			await DisplayHelper.DisplayAlert("Has llegado al límite de consultas realizadas de Informes de Terceros. Por favor, intentá nuevamente luego de cumplidas 24 hs.");
		}
		catch (SesionVencidaException exception)
		{
			await DisplayHelper.DisplayAlert(exception, "Sesión vencida");
			App.Sesion.LimpiarDatos();
			await Navegacion.IrALogin();
		}
		catch (Exception exception)
		{
			// No connection, or no PDF for this document: the error's own message.
			await DisplayHelper.DisplayAlert(exception);
		}
		finally
		{
			IsBusy = false;
		}
	}

	#endregion
}
