/*
 * Lets the user update the DNI expiry date. The constructor shows the session DNI formatted by
 * Normalizaciones.FormatearDni and the session expiry date, or today when none is stored.
 * GuardarVencimiento sends the whole account record through the base GuardarMiCuenta, copying
 * every field except the date from App.Sesion. On success it writes the new date to the session
 * and goes back one page.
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
    public partial class EdicionDocumentoViewModel : MiCuentaViewModel
    {
        [ObservableProperty]
        private DateTime fechaVencimientoDni;

        public EdicionDocumentoViewModel(MiCuentaService miCuentaService) : base(miCuentaService)
        {
            Dni = Normalizaciones.FormatearDni(App.Sesion.Dni);
            FechaVencimientoDni = App.Sesion.FechaVencimientoDni ?? DateTime.Today;
        }

        [RelayCommand]
        private async Task GuardarVencimiento()
        {
            try
            {
                IsBusy = true;

                // The session holds IdProvincia as a string. An empty or null value sends 0, and a
                // non-numeric value makes Convert.ToInt32 throw, which lands in the generic catch
                // below.
                var domicilio = new DomicilioDto()
                {
                    Calle = App.Sesion.Calle,
                    Numero = App.Sesion.Numero,
                    Piso = App.Sesion.Piso,
                    Depto = App.Sesion.Depto,
                    Localidad = App.Sesion.Localidad,
                    IdProvincia = !string.IsNullOrEmpty(App.Sesion.IdProvincia) ? Convert.ToInt32(App.Sesion.IdProvincia) : 0
                };

                var pedido = new PedidoDatosMiCuentaDto()
                {
                    FechaVencimientoDni = this.FechaVencimientoDni,
                    Email = App.Sesion.Email,
                    Area = App.Sesion.Area,
                    Celular = App.Sesion.Celular,
                    Domicilio = domicilio
                };

                await GuardarMiCuenta(pedido);

                // The session changes only after GuardarMiCuenta returns without throwing, so a
                // failed save leaves the stored date as it was.
                App.Sesion.FechaVencimientoDni = FechaVencimientoDni;

                await Navegacion.VolverAtras();
            }
            catch (SinInternetException ex)
            {
                await DisplayHelper.DisplayAlert(ex);
            }
            catch (Exception ex)
            {
                // Other failures close no screen; the date is not saved.
                await DisplayHelper.DisplayAlert("No fue posible guardar los cambios.\nPor favor, intentá nuevamente.");
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }

    }
}
