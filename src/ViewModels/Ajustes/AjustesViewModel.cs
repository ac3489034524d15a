/*
 * View model for the settings screen: the notifications switch, app version, external links and
 * the delete-account alert. The query sets RecibeNotificacionesServidor, which fills the switch
 * and arms primeraEjecucion. GuardarAjusteCambios then skips the save that this first value
 * triggers. It sends later changes with the device Uuid, and flips the switch back if saving
 * fails. The alert commands only toggle AlertaVisible, which EliminarCuenta also resets after
 * navigating.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Services.Dispositivo;
using TalsaVan.Mobile.App.Services.Pelvelix.Ajustes;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;
using TalsaVan.Mobile.App.Views.Perfil;

namespace TalsaVan.Mobile.App.ViewModels.Ajustes
{
    [QueryProperty(nameof(RecibeNotificacionesServidor), nameof(RecibeNotificaciones))]
    public partial class AjustesViewModel : BaseViewModel
    {
        private readonly AjusteService ajusteService;
        private readonly DispositivoService dispositivoService;
        /// <summary>
        /// True means the next GuardarAjusteCambios call is ignored once, then cleared.
        /// </summary>
        private bool primeraEjecucion;

        [ObservableProperty]
        private bool recibeNotificaciones;

        [ObservableProperty]
        private string nroVersionApp;

        [ObservableProperty]
        private bool alertaVisible;

        public AjustesViewModel(AjusteService ajusteService, DispositivoService dispositivoService)
        {
            this.ajusteService = ajusteService;
            this.dispositivoService = dispositivoService;
            Title = "Ajustes";
            // Read once at construction; later changes to the service are not reflected.
            NroVersionApp = dispositivoService.VersionApp;
            AlertaVisible = false;
        }

        /// <summary>
        /// The server's value, from the query. The switch starts off, so only a true value fires Toggled as it is
        /// applied: only then is the first call not the user's.
        /// </summary>
        public bool RecibeNotificacionesServidor
        {
            get => RecibeNotificaciones;
            set
            {
                primeraEjecucion = value;
                RecibeNotificaciones = value;
            }
        }

        [RelayCommand]
        private async Task GuardarAjusteCambios()
        {
            try
            {
                // Returning inside try still runs finally, so IsBusy ends false even on this
                // skipped call.
                if (primeraEjecucion)
                {
                    primeraEjecucion = false;
                    return;
                }

                IsBusy = true;

                var pedido = new PedidoGuardarAjustesDto
                {
                    Uuid = dispositivoService.Uuid,
                    RecibeNotificaciones = RecibeNotificaciones,
                };

                // Sends the switch's state as it is after the toggle, keyed by this device's Uuid.
                await ajusteService.GuardarAjustes(pedido);
            }
            catch (SinInternetException e)
            {
                await DisplayHelper.DisplayAlert(e);
                // Undoes the toggle so the switch matches what the server last stored.
                RecibeNotificaciones = !RecibeNotificaciones;
            }
            catch (Exception)
            {
                await DisplayHelper.DisplayAlert("No fue posible guardar los cambios.\nPor favor, intentá más tarde.");
                // Any other failure gets a generic message and the same rollback as the
                // no-internet case.
                RecibeNotificaciones = !RecibeNotificaciones;
            }
            finally
            {
                IsBusy = false;
            }
        }

        [RelayCommand]
        private async Task LlamarContacto()
        {
            // The tel: URI hands the number to the platform dialer; the app only awaits the launch
            // request.
            await Launcher.Default.OpenAsync(new Uri("tel:+540000000000"));
        }

        [RelayCommand]
        private async Task VerTerminosYCondiciones()
        {
            // Each link opens in an external handler through the system Launcher, outside the app.
            await Launcher.Default.OpenAsync(new Uri("https://www.legales.example/es/legales/terminos-condiciones"));
        }

        [RelayCommand]
        private async Task VerPoliticaPrivacidad()
        {
            await Launcher.Default.OpenAsync(new Uri("https://www.legales.example/es/legales/politica-privacidad"));
        }

        [RelayCommand]
        private async Task VerPoliticasSeguridad()
        {
            await Launcher.Default.OpenAsync(new Uri("https://www.legales.example/es/legales/seguridad-informacion"));
        }

        [RelayCommand]
        private async Task EliminarCuenta()
        {
            // The alert is hidden only after navigation completes, so it is closed when the user
            // returns to this page.
            await Navegacion.IrAPagina<EliminarCuentaPage>();
            AlertaVisible = false;
        }

        [RelayCommand]
        private void MostrarAlerta()
        {
            // The alert's visibility is bound to AlertaVisible; these two commands only set the
            // flag.
            AlertaVisible = true;
        }

        [RelayCommand]
        private void OcultarAlerta()
        {
            AlertaVisible = false;
        }
    }
}
