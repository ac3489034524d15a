/*
 * Second step of changing the account e-mail: it joins the three-box verification code and sends
 * it with the query id and address that came through navigation. When the code is accepted, it
 * stores the new address and the returned token in the session and goes back to Mi Cuenta.
 * ConsultaVid must arrive first, because OnConsultaVidChanged fills Email from it and the request
 * reads both.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Models.Vid;
using TalsaVan.Mobile.App.Services.Pelvelix.MiCuenta;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;
using TalsaVan.Mobile.App.Views.Perfil;

namespace TalsaVan.Mobile.App.ViewModels.Perfil.MiCuenta
{
    [QueryProperty(nameof(ConsultaVid), nameof(ConsultaVid))]
    public partial class EdicionEmailTokenViewModel : MiCuentaViewModel
    {
        /// <summary>
        /// Kept alongside the base class copy so this view model can call EnviarEmailToken directly.
        /// </summary>
        private MiCuentaService miCuentaService;

        [ObservableProperty]
        private ConsultaVid consultaVid;
        [ObservableProperty]
        private string codigoPrimerDigito;
        [ObservableProperty]
        private string codigoSegundoDigito;
        [ObservableProperty]
        private string codigoTercerDigito;
        [ObservableProperty]
        private string mensajeError;

        public EdicionEmailTokenViewModel(MiCuentaService miCuentaService) : base(miCuentaService)
        {
            this.miCuentaService = miCuentaService;
        }

        [RelayCommand]
        private async Task EnviarCodigo()
        {
            try
            {
                // An invalid code returns before IsBusy is set, yet the return still runs the
                // finally block, which only sets IsBusy false again.
                var codigo = CuentaHelper.ArmarCodigo(CodigoPrimerDigito, CodigoSegundoDigito, CodigoTercerDigito);
                if (!EsCodigoValido(codigo))
                    return;

                IsBusy = true;

                var pedido = new PedidoMiCuentaEmailTokenDto
                {
                    IdConsultaVid = ConsultaVid.IdConsultaVid,
                    Email = Email,
                    TokenEmail = codigo
                };

                var respuesta = await miCuentaService.EnviarEmailToken(pedido);

                // A rejected code keeps the user on this page with the message under the boxes;
                // the session is left untouched and no alert is shown.
                if (!respuesta.Valido)
                {
                    MensajeError = "El código de verificación es incorrecto.";
                    return;
                }

                // The new e-mail comes with a new session token.
                App.Sesion.TokenUR = respuesta.TokenUR;
                App.Sesion.Email = Email;

                await Navegacion.VolverHasta<MiCuentaPage>();
            }
            catch (SinInternetException ex)
            {
                await DisplayHelper.DisplayAlert(ex);
            }
            catch (Exception)
            {
                await DisplayHelper.DisplayAlert("No fue posible validar el código de verificación.\nPor favor, intentá nuevamente.");
            }
            finally
            {
                IsBusy = false;
            }
        }

        private bool EsCodigoValido(string codigo)
        {
            // Clearing first makes an earlier error disappear once all three boxes are filled.
            MensajeError = string.Empty;
            // Any empty box leaves fewer than 3 characters.
            if (codigo.Length < 3)
            {
                MensajeError = "Completá todos los casilleros con el código de verificación";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Navigation sets ConsultaVid with the address the code was sent to (EdicionEmailViewModel).
        /// </summary>
        partial void OnConsultaVidChanged(ConsultaVid value)
        {
            // This sets the inherited Email property that the request sends; the key has to match
            // the one EdicionEmailViewModel adds.
            Email = (string)value.DatosAdicionales["Email"];
        }
    }
}
