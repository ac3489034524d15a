/*
 * Shows the signed-in user's own summary report and caches it in App.Sesion.Informe for one day.
 * CargarInforme first deletes any full-report PDF recorded under
 * InformeHelper.ClaveInformeCompleto. It then either reuses cached, unexpired content or fetches
 * fresh HTML with the user's name and an empty document, storing it with an expiry. The commands
 * open CompartirInformePage or the full PDF for App.Sesion.Documento. The SesionCerrada
 * subscription blanks the shown HTML when the session closes.
 */
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Services.Dispositivo;
using TalsaVan.Mobile.App.Services.Pelvelix.Informe;
using TalsaVan.Mobile.App.Services.Pdf;
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;
using TalsaVan.Mobile.App.Views.Informe;
using TalsaVan.Mobile.App.Models.Informe;

namespace TalsaVan.Mobile.App.ViewModels.Informe;

public partial class InformeViewModel : BaseViewModel
{
	#region Campos

	private readonly InformeService informeService;
	private readonly DispositivoService dispositivoService;
	private readonly PdfService pdfService;
	/// <summary>
	/// Added to DateTime.Now when a report is stored. For example, a report fetched Monday at 10:00
	/// gets a Vencimiento of Tuesday at 10:00.
	/// </summary>
	private readonly TimeSpan vigencia = TimeSpan.FromDays(1);

	[ObservableProperty]
	private HtmlWebViewSource contenidoHtml;

	#endregion

	#region Propiedades

	/// <summary>
	/// Reads the session on each access, so it sees the DatosInforme assigned in CargarInforme.
	/// </summary>
	private DatosInforme informe => App.Sesion.Informe;

	#endregion

	#region Metodos

	public InformeViewModel(InformeService informeService, DispositivoService dispositivoService, PdfService pdfService)
	{
		this.informeService = informeService;
		this.dispositivoService = dispositivoService;
		this.pdfService = pdfService;
		Title = "Mi informe resumido";
		ContenidoHtml = new HtmlWebViewSource();
		App.Sesion.SesionCerrada += SesionCerrada;
	}

	public async Task CargarInforme()
	{
		try
		{
			// Runs before the cache check, so each load removes a previously saved full-report PDF
			// whether or not a fetch follows. Because it is inside the try block, a failure here
			// falls into the general catch.
			EliminarPdf();
			if (informe != null && !informe.Vencido)
			{
				// A cached report that is already displayed needs no work. Otherwise the cached
				// content is copied in without a network call.
				if (!string.IsNullOrWhiteSpace(ContenidoHtml.Html))
				{
					return;
				}

				ContenidoHtml.Html = informe.Contenido;
				return;
			}

			IsBusy = true;

			var nombre = $"{App.Sesion.Nombre} {App.Sesion.Apellido}";
			// Passes an empty string as the document, unlike the third-party view, which passes
			// Resultado.Documento.
			var contenido = await InformeHelper.TraerInforme(informeService, dispositivoService, nombre, "");
			App.Sesion.Informe = new DatosInforme
			{
				Contenido = contenido,
				Vencimiento = DateTime.Now.Add(vigencia)
			};

			// Reads back through the informe property, which now returns the DatosInforme just
			// stored.
			ContenidoHtml.Html = informe.Contenido;
		}
		catch (SinInternetException exception)
		{
			await DisplayHelper.DisplayAlert(exception);
		}
		catch (LimiteUsoDiarioException exception)
		{
			await DisplayHelper.DisplayAlert("Has llegado al límite de consultas realizadas de tu Informe. Por favor, intentá nuevamente luego de cumplidas 24 hs.");
			// Goes to the profile page instead of going back, since this report is reached for the
			// user's own account.
			await Navegacion.IrAPerfil();
		}
		catch (SesionVencidaException exception)
		{
			await DisplayHelper.DisplayAlert(exception, "Sesión vencida");
			App.Sesion.LimpiarDatos();
			await Navegacion.IrALogin();
		}
		catch (Exception exception)
		{
			await DisplayHelper.DisplayAlert("Ocurrió un problema al generar el informe.\nPor favor, intentá más tarde.");
			await Navegacion.IrAPerfil();
		}
		finally
		{
			IsBusy = false;
		}
	}

	[RelayCommand]
	private async Task CompartirInforme()
	{
		await Navegacion.IrAPagina<CompartirInformePage>();
	}

	[RelayCommand]
	private async Task VerInformeCompleto()
	{
		try
		{
			IsBusy = true;
			await InformeHelper.VerInformeCompleto(App.Sesion.Documento, informeService, pdfService);
		}
		catch (LimiteUsoDiarioException exception)
		{
			await DisplayHelper.DisplayAlert("Has llegado al límite de consultas realizadas de tu Informe. Por favor, intentá nuevamente luego de cumplidas 24 hs.");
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

	private void EliminarPdf()
	{
		if (!PreferenciasHelper.Existe(InformeHelper.ClaveInformeCompleto))
		{
			return;
		}

		// The stored value is split on ';'. The first piece is passed as url and the last as
		// urlPdf, so "a;b" yields "a" and "b". A value with no ';' passes the whole string as
		// both.
		var valor = PreferenciasHelper.Traer<string>(InformeHelper.ClaveInformeCompleto);
		var url = valor.Split(';').First();
		var urlPdf = valor.Split(";").Last();
		pdfService.EliminarPdf(url, urlPdf);
		// Removed only after the delete call returns, so if it throws, the key stays and the next
		// load tries again.
		PreferenciasHelper.Eliminar(InformeHelper.ClaveInformeCompleto);
	}

	private void SesionCerrada(object sender, EventArgs e)
	{
		// Guards against the event arriving while ContenidoHtml is null.
		if (ContenidoHtml == null)
		{
			return;
		}

		// Emptying the HTML keeps the next session from seeing this user's report. It also makes a
		// later CargarInforme load content again instead of taking the early return.
		ContenidoHtml.Html = string.Empty;
	}

	#endregion
}
