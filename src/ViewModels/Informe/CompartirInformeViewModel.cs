/*
 * Lets the user email the full report. The CompartirInforme command checks the typed Email, wraps
 * it in a PedidoCompartirInformeDto for InformeService, then shows a confirmation and goes back. A
 * failed check writes MensajeError so the view can show why nothing was sent. Service failures
 * become alerts, and an expired session clears the session data and returns to login.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Services.Pelvelix.Informe;
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;

namespace TalsaVan.Mobile.App.ViewModels.Informe;

public partial class CompartirInformeViewModel : BaseViewModel
{
	#region Campos

	private readonly InformeService informeService;

	[ObservableProperty]
	private string email;

	[ObservableProperty]
	private string mensajeError;

	#endregion

	#region Metodos

	public CompartirInformeViewModel(InformeService informeService)
	{
		this.informeService = informeService;
		Title = "Compartir Informe Completo";
	}

	[RelayCommand]
	private async Task CompartirInforme()
	{
		try
		{
			// Validation returns before IsBusy is set, so rejected input never shows the busy
			// state. The finally block still sets IsBusy to false, which has no effect here.
			if (!ValidarEmail())
			{
				return;
			}

			IsBusy = true;
			var pedido = new PedidoCompartirInformeDto { Email = Email };
			await informeService.CompartirInforme(pedido);

			await DisplayHelper.DisplayAlert("El informe ha sido enviado correctamente.");
			// Back navigation waits for the alert to be dismissed, so the success message is shown
			// on this page first.
			await Navegacion.VolverAtras();
		}
		catch (SinInternetException exception)
		{
			await DisplayHelper.DisplayAlert(exception);
		}
		catch (LimiteUsoDiarioException exception)
		{
			await DisplayHelper.DisplayAlert("Has llegado al límite de consultas realizadas de tu Informe. Por favor, intentá nuevamente luego de cumplidas 24 hs.");
		}
		catch (SesionVencidaException exception)
		{
			await DisplayHelper.DisplayAlert(exception, "Sesión vencida");
			// Session data is cleared before navigating, so the login page starts without the
			// expired session.
			App.Sesion.LimpiarDatos();
			await Navegacion.IrALogin();
		}
		catch (Exception exception)
		{
			await DisplayHelper.DisplayAlert("Ocurrió un problema al enviar el informe. Por favor, intentá nuevamente más tarde.");
		}
		finally
		{
			IsBusy = false;
		}
	}

	private bool ValidarEmail()
	{
		// The message is reset first so an earlier error does not linger once the input becomes
		// valid. The blank check runs before the format check, so an empty field gets its own
		// message.
		MensajeError = string.Empty;
		if (string.IsNullOrWhiteSpace(Email))
		{
			MensajeError = "Completá tu email.";
			return false;
		}

		if (!EmailHelper.ValidarEmail(Email))
		{
			MensajeError = "El formato del correo electrónico no es válido.";
			return false;
		}

		return true;
	}

	#endregion
}
