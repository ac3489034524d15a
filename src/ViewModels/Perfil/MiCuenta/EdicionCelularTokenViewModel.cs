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
    public partial class EdicionCelularTokenViewModel : MiCuentaViewModel
    {
        /// <summary>
        /// Kept alongside the base class copy so this view model can call EnviarTelefonoToken directly.
        /// </summary>
        private MiCuentaService miCuentaService;

        [ObservableProperty]
        private ConsultaVid consultaVid;
        [ObservableProperty]
        private string area;
        [ObservableProperty]
        private string codigoPrimerDigito;
        [ObservableProperty]
        private string codigoSegundoDigito;
        [ObservableProperty]
        private string codigoTercerDigito;
        [ObservableProperty]
        private string mensajeError;

        public EdicionCelularTokenViewModel(MiCuentaService miCuentaService) : base(miCuentaService)
        {
            this.miCuentaService = miCuentaService;
        }

        [RelayCommand]
        private async Task EnviarCodigo()
        {
            try
            {
                var codigo = CuentaHelper.ArmarCodigo(CodigoPrimerDigito, CodigoSegundoDigito, CodigoTercerDigito);
                if (!EsCodigoValido(codigo))
                    return;

                IsBusy = true;

                // Area and number are the ones the SMS was sent to, for the same query id.
                var pedido = new PedidoMiCuentaTelefonoTokenDto
                {
                    IdConsultaVid = ConsultaVid.IdConsultaVid,
                    CodArea = Area,
                    Numero = Celular,
                    Token = codigo
                };

                var respuesta = await miCuentaService.EnviarTelefonoToken(pedido);

                if (!respuesta.Valido)
                {
                    MensajeError = "El código de verificación es incorrecto.";
                    return;
                }

                // The session is updated only once the code is accepted; the number is now validated.
                App.Sesion.Area = Area;
                App.Sesion.Celular = Celular;
                App.Sesion.CelularValidado = true;

                await Navegacion.VolverHasta<MiCuentaPage>();
            }
            catch (SinInternetException ex)
            {
                await DisplayHelper.DisplayAlert(ex);
            }
            catch (Exception)
            {
                await DisplayHelper.DisplayAlert("Ocurrió un problema al validar el código del celular. Intentá nuevamente más tarde.");
            }
            finally
            {
                IsBusy = false;
            }
        }

        private bool EsCodigoValido(string codigo)
        {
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
        /// Navigation sets ConsultaVid with the area and number the SMS was sent to
        /// (EdicionCelularViewModel).
        /// </summary>
        partial void OnConsultaVidChanged(ConsultaVid value)
        {
            Area = (string)value.DatosAdicionales["Area"];
            Celular = (string)value.DatosAdicionales["Celular"];
        }
    }
}
