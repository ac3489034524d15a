/*
 * Collects a mobile area code and number, checks them locally, and asks the challenge service
 * (through CuentaHelper.EnviarSMS) to send a verification SMS, moving to the next challenge step
 * only when the number is free and the SMS was sent. Input problems and an already registered
 * number show inline through MensajeError, while send failures show an alert. IsBusy is raised
 * only after local validation passes and is always cleared in finally.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Services.Pelvelix.AltaDesafio;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;

namespace TalsaVan.Mobile.App.ViewModels.Cuenta;

public partial class DesafioCelularViewModel : AltaViewModel
{
    private readonly AltaDesafioService desafioService;

    [ObservableProperty]
    private string mensajeError;

    public DesafioCelularViewModel(AltaDesafioService desafioService)
    {
        this.desafioService = desafioService;
    }

    [RelayCommand]
    private async Task IngresarNumeroCelular()
    {
        try
        {
            // Trimmed before validation, so the length checks count the digits that are sent in
            // the SMS request.
            Alta.CelularArea = Alta.CelularArea?.Trim();
            Alta.CelularNumero = Alta.CelularNumero?.Trim();

            if (!ValidarTelefono())
                return;

            IsBusy = true;
            RespuestaAltaCelularDto respuestaAlta = await CuentaHelper.EnviarSMS(Alta, desafioService);
            // Availability is checked before Enviado, so a number that is already taken gets the
            // inline message whatever the send flag says.
            if (!respuestaAlta.CelularDisponible)
            {
                MensajeError = "El número ya se encuentra registrado, intentá con uno diferente";
                return;
            }

            if (!respuestaAlta.Enviado)
            {
                await DisplayHelper.DisplayAlert("Error", "Ocurrió un inconveniente al enviar código del celular.\nPor favor, intentá nuevamente más tarde.");
                return;
            }

            await Navegacion.IrAAltaDesafio();
        }
        catch (SinInternetException ex)
        {
            await DisplayHelper.DisplayAlert(ex);
        }
        catch (Exception)
        {
            await DisplayHelper.DisplayAlert("No se envió el SMS", "No fue posible enviar el SMS.\nPor favor, intentá nuevamente más tarde.");
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// The first three checks settle which of the two fields is blank, so the length checks below
    /// only run when both hold text and never read Length on null.
    /// </summary>
    private bool ValidarTelefono()
    {
        MensajeError = string.Empty;
        if (string.IsNullOrWhiteSpace(Alta.CelularNumero) && string.IsNullOrWhiteSpace(Alta.CelularArea))
        {
            MensajeError = "Ingresá un número de teléfono válido.";
            return false;
        }

        if (!string.IsNullOrWhiteSpace(Alta.CelularNumero) && string.IsNullOrWhiteSpace(Alta.CelularArea))
        {
            MensajeError = "Ingresá tu código de área.";
            return false;
        }

        if (string.IsNullOrWhiteSpace(Alta.CelularNumero) && !string.IsNullOrWhiteSpace(Alta.CelularArea))
        {
            MensajeError = "Ingresá tu número de teléfono.";
            return false;
        }

        // Number must be 6 to 8 characters, area 2 to 4, and together exactly 10: area "11" with
        // "12345678" passes, area "351" with "1234567" passes, but area "11" with "123456" fails
        // only the total check (8).
        if (Alta.CelularNumero.Length < 6 || Alta.CelularNumero.Length > 8)
        {
            MensajeError = "Ingresá un número de teléfono válido.";
            return false;
        }

        if ((Alta.CelularArea.Length < 2 || Alta.CelularArea.Length > 4))
        {
            MensajeError = "Ingresá un código de área válido.";
            return false;
        }

        if ((Alta.CelularArea.Length + Alta.CelularNumero.Length) != 10)
        {
            MensajeError = "El número no es válido, debes ingresar 10 dígitos.";
            return false;
        }

        return true;
    }
}
