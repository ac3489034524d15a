/*
 * Changes the user's password in two stages: ValidarClave checks the three entered fields locally,
 * and only if they pass does CambiarClave send the current and new password to
 * UsuarioService.GuardarClave. Each error is shown under its field through the matching message
 * property, while network and unexpected failures are shown as an alert. On success, the token
 * from the response replaces the one in the session and the app switches to the profile tab.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Services.Pelvelix.Usuario;
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;

namespace TalsaVan.Mobile.App.ViewModels.Perfil
{
    public partial class CambiarClaveViewModel : BaseViewModel
    {
        /// <summary>
        /// Bound to the entry fields; each matching MensajeError property holds the text shown
        /// under its field, and an empty value means no error.
        /// </summary>
        [ObservableProperty] string claveActual;
        [ObservableProperty] string claveNueva;
        [ObservableProperty] string claveRepetida;
        [ObservableProperty] string claveActualMensajeError;
        [ObservableProperty] string claveNuevaMensajeError;
        [ObservableProperty] string claveRepetidaMensajeError;

        private readonly UsuarioService usuarioService;

        public CambiarClaveViewModel(UsuarioService usuarioService)
        {
            this.usuarioService = usuarioService;
            Title = "Cambiar Clave";
        }

        [RelayCommand]
        private async Task CambiarClave()
        {
            try
            {
                // Set before validation so that every early return below still goes through
                // finally, which clears the flag.
                IsBusy = true;

                if (!ValidarClave()) { return; }

                var request = new PedidoCambiarClaveDto
                {
                    ClaveActual = ClaveActual,
                    ClaveNueva = ClaveNueva,
                    EsCuentaProveedor = false
                };

                var respuesta = await usuarioService.GuardarClave(request);

                // The server's checks are read in order and only the first failing one is
                // reported; the session token changes only when all three pass.
                if (!respuesta.EsClaveActualValida) { ClaveActualMensajeError = "La clave es incorrecta"; return; }

                if (!respuesta.EsClaveNuevaValida) { ClaveNuevaMensajeError = "Ingresá tu clave nueva"; return; }

                if (!respuesta.ActualizoClave)
                {
                    await DisplayHelper.DisplayAlert("No fue posible modificar la clave.\nPor favor, intentá más tarde.");
                    return;
                }

                // The token from the response replaces the session's token before the page is
                // left.
                App.Sesion!.TokenUR = respuesta.TokenUR;
                await Navegacion.CambiarTab(ShellTemplate.Perfil, true);

            }
            catch (SinInternetException ex)
            {
                await DisplayHelper.DisplayAlert(ex);
            }
            catch (Exception)
            {
                await DisplayHelper.DisplayAlert("No fue posible modificar la clave.\nPor favor, intentá más tarde.");
            }
            finally
            {
                IsBusy = false;
            }
        }

        private bool ValidarClave()
        {
            // All messages are cleared first so that a field fixed since the last attempt loses
            // its old error; the checks stop at the first failure, so each call sets at most one
            // message.
            ClaveActualMensajeError = string.Empty;
            ClaveNuevaMensajeError = string.Empty;
            ClaveRepetidaMensajeError = string.Empty;

            if (string.IsNullOrWhiteSpace(ClaveActual))
            {
                ClaveActualMensajeError = "Ingresá tu clave actual";
                return false;
            }

            if (string.IsNullOrWhiteSpace(ClaveNueva))
            {
                ClaveNuevaMensajeError = "Ingresá tu clave nueva";
                return false;
            }

            if (!Normalizaciones.regexAlfaNumericos.IsMatch(ClaveNueva))
            {
                ClaveNuevaMensajeError = "Debe ser alfanumérica de 8 a 12 dígitos";
                return false;
            }

            // string.Equals is ordinal and case-sensitive, so changing only the letter case counts
            // as a different password.
            if (ClaveNueva.Equals(ClaveActual))
            {
                ClaveNuevaMensajeError = "La clave debe ser diferente de la actual";
                return false;
            }

            if (!ClaveNueva.Equals(ClaveRepetida))
            {
                ClaveRepetidaMensajeError = "Las claves ingresadas no coinciden";
                return false;
            }

            return true;
        }
    }
}
