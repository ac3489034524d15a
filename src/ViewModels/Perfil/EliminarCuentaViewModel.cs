/*
 * Drives the account deletion screen: a fixed list of reasons is built once, SeleccionarMotivo
 * keeps at most one of them selected and controls the detail field and the button, and
 * EliminarCuenta sends the reason code and detail through UsuarioService, then clears the session
 * and opens the result screen with a success flag.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Storage;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Models.Cuenta;
using TalsaVan.Mobile.App.Services.Pelvelix.Usuario;
using TalsaVan.Mobile.App.Utils.Helpers;

namespace TalsaVan.Mobile.App.ViewModels.Perfil
{
    public partial class EliminarCuentaViewModel : BaseViewModel
    {
        private UsuarioService usuarioService;

        private IServiceProvider serviceProvider;

        public ObservableCollection<OpcionMotivoBaja> Opciones { get; private set; }
        /// <summary>
        /// Holds the one selected reason, or null when none is chosen; SeleccionarMotivo keeps each
        /// option's Seleccionada flag in step with this field.
        /// </summary>
        private OpcionMotivoBaja? opcionSeleccionada;

        [ObservableProperty]
        string detalle;

        [ObservableProperty]
        bool detalleHabilitado;

        [ObservableProperty]
        bool botonHabilitado;

        public EliminarCuentaViewModel(UsuarioService usuarioService, IServiceProvider serviceProvider)
        {
            this.usuarioService = usuarioService;
            this.serviceProvider = serviceProvider;
            this.opcionSeleccionada = null;
            DetalleHabilitado = false;
            BotonHabilitado = false;
            Title = "Eliminar Cuenta";
            CargarOpciones();
        }

        private void CargarOpciones()
        {
            Opciones = new ObservableCollection<OpcionMotivoBaja>();
            // Codigo is sent as Motivo in the request; only code 1 enables the free-text detail
            // and requires it to be filled.
            Opciones.Add(new OpcionMotivoBaja() { Texto = "TalsaVan no me resulta útil", Codigo = 2 });
            Opciones.Add(new OpcionMotivoBaja() { Texto = "Recibo muchas notificaciones de TalsaVan", Codigo = 3 });
            Opciones.Add(new OpcionMotivoBaja() { Texto = "Otro", Codigo = 1 });
        }

        [RelayCommand]
        private async Task EliminarCuenta()
        {
            try
            {
                IsBusy = true;
                this.BotonHabilitado = false;
                // Code 1 needs a non-blank detail. The early return still runs the finally block,
                // so the button is enabled again and the user can type the detail and retry.
                if (opcionSeleccionada.Codigo == 1 && string.IsNullOrWhiteSpace(Detalle))
                {
                    await DisplayHelper.DisplayAlert("No se ingresó el motivo de baja");
                    return;
                }
                var pedido = new PedidoEliminarCuentaDto()
                {
                    Motivo = opcionSeleccionada.Codigo,
                    DetalleMotivo = Detalle
                };
                await usuarioService.EliminarCuenta(pedido);
                // The session data is cleared only after the server call finishes without
                // throwing.
                App.Sesion.LimpiarDatos();
                await Navegacion.IrAResultadoCuentaEliminada(serviceProvider, true);
            }
            catch (Utils.Exceptions.SinInternetException ex)
            {
                await DisplayHelper.DisplayAlert(ex);
                return;
            }
            catch (Exception ex)
            {
                // Any failure other than lack of connectivity still leaves this screen and shows
                // the result page with false.
                await Navegacion.IrAResultadoCuentaEliminada(serviceProvider, false);
                return;
            }
            finally
            {
                this.BotonHabilitado = true;
                IsBusy = false;
            }
        }

        [RelayCommand]
        private async Task VolverAtras()
        {
            await Navegacion.VolverAtras();
        }

        [RelayCommand]
        private void SeleccionarMotivo(OpcionMotivoBaja opcion)
        {
            // The old choice is cleared first, which empties the detail and disables the button,
            // so switching reasons never carries over detail typed for code 1.
            if (opcionSeleccionada != null)
            {
                opcionSeleccionada.Seleccionada = false;
                Detalle = string.Empty;
                DetalleHabilitado = false;
                BotonHabilitado = false;

                var misma = opcion == opcionSeleccionada;
                opcionSeleccionada = null;

                // Tapping the option that is already selected turns it off, which leaves nothing
                // selected and the button disabled.
                if (misma)
                    return;
            }

            opcion.Seleccionada = true;
            opcionSeleccionada = opcion;
            BotonHabilitado = true;
            // For example, choosing the option with Codigo 1 enables the detail field, while codes
            // 2 and 3 leave it disabled.
            DetalleHabilitado = opcionSeleccionada.Codigo == 1;
        }
    }
}
