/*
 * Edits the account's first name and surname, which both start from the session and are validated
 * separately, each with its own message. They are then formatted with
 * Normalizaciones.FormatearNombre and sent through GuardarRazonSocial. Only when the server
 * answers Valido are the formatted values written to the session and the page closed. A failure
 * shows an alert and leaves the session as it was.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Services.Pelvelix.MiCuenta;
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;

namespace TalsaVan.Mobile.App.ViewModels.Perfil.MiCuenta
{
    public partial class EdicionRazonSocialViewModel : MiCuentaViewModel
    {
        /// <summary>
        /// Kept alongside the base class copy so this view model can call GuardarRazonSocial directly.
        /// </summary>
        private MiCuentaService miCuentaService;

        [ObservableProperty]
        private string nombre;
        [ObservableProperty]
        private string apellido;
        [ObservableProperty]
        private string mensajeErrorNombre;
        [ObservableProperty]
        private string mensajeErrorApellido;

        /// <summary>
        /// Starts from the name held in the session.
        /// </summary>
        public EdicionRazonSocialViewModel(MiCuentaService miCuentaService) : base(miCuentaService)
        {
            this.miCuentaService = miCuentaService;

            Nombre = App.Sesion.Nombre;
            Apellido = App.Sesion.Apellido;
        }

        [RelayCommand]
        private async Task GuardarNombre()
        {
            try
            {
                // Validation sets both error messages and runs before IsBusy, so nothing is sent
                // while either field is invalid.
                if (!EsFormularioValido())
                    return;

                IsBusy = true;

                // Formatted the same way as the name given at sign-up.
                var pedido = new PedidoMiCuentaNombreDto()
                {
                    Nombre = Normalizaciones.FormatearNombre(Nombre),
                    Apellido = Normalizaciones.FormatearNombre(Apellido)
                };

                var respuesta = await miCuentaService.GuardarRazonSocial(pedido);

                if (!respuesta.Valido)
                {
                    await DisplayHelper.DisplayAlert("No fue posible guardar los cambios.\nPor favor, intentá nuevamente.");
                    return;
                }

                // The session is updated only after the server accepts the name.
                App.Sesion.Nombre = pedido.Nombre;
                App.Sesion.Apellido = pedido.Apellido;

                // Because the session already holds the formatted name, Mi Cuenta can show it on
                // return without fetching the account, since CargarMiCuenta reads the session when
                // no load is pending.
                await Navegacion.VolverAtras();
            }
            catch (SinInternetException ex)
            {
                await DisplayHelper.DisplayAlert(ex);
            }
            catch (Exception)
            {
                await DisplayHelper.DisplayAlert("No fue posible guardar los cambios.\nPor favor, intentá nuevamente.");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Both fields are checked before combining, so each one shows its own message.
        /// </summary>
        private bool EsFormularioValido()
        {
            bool esNombreValido = EsNombreValido();
            bool esApellidoValido = EsApellidoValido();

            return esNombreValido && esApellidoValido;
        }

        private bool EsNombreValido()
        {
            // A null, empty or blank name stops here, so the regex below never receives null.
            if (string.IsNullOrWhiteSpace(Nombre))
            {
                MensajeErrorNombre = "Ingresá tu nombre completo";
                return false;
            }

            // What counts as letters is decided entirely by Normalizaciones.regexSoloLetras;
            // Success only reports whether that pattern found a match in the text.
            if (!Normalizaciones.regexSoloLetras.Match(Nombre).Success)
            {
                MensajeErrorNombre = "El nombre solo acepta letras";
                return false;
            }

            // Clearing on success removes an earlier error once the field is corrected.
            MensajeErrorNombre = string.Empty;
            return true;
        }

        private bool EsApellidoValido()
        {
            // The surname gets the same checks with its own messages, so the two fields never
            // overwrite each other's error.
            if (string.IsNullOrWhiteSpace(Apellido))
            {
                MensajeErrorApellido = "Ingresá tu apellido completo";
                return false;
            }

            if (!Normalizaciones.regexSoloLetras.Match(Apellido).Success)
            {
                MensajeErrorApellido = "El apellido solo acepta letras";
                return false;
            }

            MensajeErrorApellido = string.Empty;
            return true;
        }
    }
}
