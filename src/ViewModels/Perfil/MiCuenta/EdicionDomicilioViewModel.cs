/*
 * Lets the user edit the postal address. The constructor builds a fixed province list sorted by
 * Descripcion, fills the fields from App.Sesion and selects the province whose id matches the
 * stored one. GuardarDomicilio requires a selected province and sends the address through the base
 * GuardarMiCuenta, with email, phone and DNI expiry taken unchanged from the session. Only after
 * that succeeds does it copy the new values into App.Sesion and return to MiCuentaPage. The
 * province id is an int in requests and a string in the session, converted with ToString on save
 * and int.TryParse on load.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Models.Shared;
using TalsaVan.Mobile.App.Views.Perfil;
using TalsaVan.Mobile.App.Services.Pelvelix.MiCuenta;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;

namespace TalsaVan.Mobile.App.ViewModels.Perfil.MiCuenta
{
    public partial class EdicionDomicilioViewModel : MiCuentaViewModel
    {
        /// <summary>
        /// Assigned only by CargarProvincias in the constructor. ObtenerProvincia searches it, so
        /// it has to be filled before that call.
        /// </summary>
        public IList<ProvinciaDto>? Provincias { get; private set; }

        [ObservableProperty]
        private string? calle;
        [ObservableProperty]
        private string? numero;
        [ObservableProperty]
        private string? piso;
        [ObservableProperty]
        private string? depto;
        [ObservableProperty]
        private string? localidad;
        /// <summary>
        /// Stays null when the session holds no matching province; GuardarDomicilio then refuses to
        /// save until one is chosen.
        /// </summary>
        [ObservableProperty]
        private ProvinciaDto? provincia;

        public EdicionDomicilioViewModel(MiCuentaService miCuentaService) : base(miCuentaService)
        {
            // Must come before ObtenerProvincia, which dereferences Provincias with the
            // null-forgiving operator.
            CargarProvincias();

            Calle = App.Sesion.Calle;
            Numero = App.Sesion.Numero;
            Piso = App.Sesion.Piso;
            Depto = App.Sesion.Depto;
            Localidad = App.Sesion.Localidad;
            Provincia = ObtenerProvincia();
        }

        [RelayCommand]
        private async Task GuardarDomicilio()
        {
            try
            {
                // Checked before IsBusy is set, so this alert shows without the busy state;
                // finally still resets IsBusy on this return.
                if (Provincia is null)
                {
                    await DisplayHelper.DisplayAlert("Seleccioná una provincia.");
                    return;
                }

                IsBusy = true;

                var domicilio = new DomicilioDto()
                {
                    Calle = this.Calle,
                    Numero = this.Numero,
                    Piso = this.Piso,
                    Depto = this.Depto,
                    Localidad = this.Localidad,
                    IdProvincia = this.Provincia.IdProvincia
                };

                var pedido = new PedidoDatosMiCuentaDto()
                {
                    FechaVencimientoDni = App.Sesion.FechaVencimientoDni,
                    Email = App.Sesion.Email,
                    Area = App.Sesion.Area,
                    Celular = App.Sesion.Celular,
                    Domicilio = domicilio
                };

                // If this throws, neither the session nor the current page changes; the catches
                // below only show an alert.
                await GuardarMiCuenta(pedido);

                App.Sesion.Calle = this.Calle;
                App.Sesion.Numero = this.Numero;
                App.Sesion.Piso = this.Piso;
                App.Sesion.Depto = this.Depto;
                App.Sesion.Localidad = this.Localidad;
                // Stored as text so that ObtenerProvincia and EdicionDocumentoViewModel can read
                // it back; for example, 12441 is saved as "12441".
                App.Sesion.IdProvincia = this.Provincia.IdProvincia.ToString();

                await Navegacion.VolverHasta<MiCuentaPage>();
            }
            catch (SinInternetException ex)
            {
                await DisplayHelper.DisplayAlert(ex);
                return;
            }
            catch (Exception ex)
            {
                await DisplayHelper.DisplayAlert("No fue posible guardar los cambios.\nPor favor, intentá nuevamente.");
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void CargarProvincias()
        {
            Provincias = new List<ProvinciaDto>();
            Provincias.Add(new ProvinciaDto { IdProvincia = 12433, Descripcion = "Santiago del Estero" });
            Provincias.Add(new ProvinciaDto { IdProvincia = 12434, Descripcion = "Santa Cruz" });
            Provincias.Add(new ProvinciaDto { IdProvincia = 12435, Descripcion = "Salta" });
            Provincias.Add(new ProvinciaDto { IdProvincia = 12436, Descripcion = "La Rioja" });
            Provincias.Add(new ProvinciaDto { IdProvincia = 12437, Descripcion = "Capital Federal" });
            Provincias.Add(new ProvinciaDto { IdProvincia = 12438, Descripcion = "Catamarca" });
            Provincias.Add(new ProvinciaDto { IdProvincia = 12439, Descripcion = "Buenos Aires" });
            Provincias.Add(new ProvinciaDto { IdProvincia = 12440, Descripcion = "Chaco" });
            Provincias.Add(new ProvinciaDto {IdProvincia = 12441, Descripcion = "Córdoba" });
            Provincias.Add(new ProvinciaDto { IdProvincia = 12442, Descripcion = "Corrientes" });
            Provincias.Add(new ProvinciaDto { IdProvincia = 12443, Descripcion = "Entre Ríos" });
            Provincias.Add(new ProvinciaDto { IdProvincia = 12444, Descripcion = "Jujuy" });
            Provincias.Add(new ProvinciaDto { IdProvincia = 12445, Descripcion = "La Pampa" });
            Provincias.Add(new ProvinciaDto { IdProvincia = 12446, Descripcion = "Mendoza" });
            Provincias.Add(new ProvinciaDto { IdProvincia = 12447, Descripcion = "Neuquén" });
            Provincias.Add(new ProvinciaDto { IdProvincia = 12448, Descripcion = "Río Negro" });
            Provincias.Add(new ProvinciaDto { IdProvincia = 12449, Descripcion = "San Juan" });
            Provincias.Add(new ProvinciaDto { IdProvincia = 12450, Descripcion = "San Luis" });
            Provincias.Add(new ProvinciaDto { IdProvincia = 12451, Descripcion = "Santa Fe" });
            Provincias.Add(new ProvinciaDto { IdProvincia = 12452, Descripcion = "Tierra del Fuego" });
            Provincias.Add(new ProvinciaDto { IdProvincia = 12453, Descripcion = "Tucumán" });
            Provincias.Add(new ProvinciaDto { IdProvincia = 12454, Descripcion = "Chubut" });
            Provincias.Add(new ProvinciaDto { IdProvincia = 12455, Descripcion = "Formosa" });
            Provincias.Add(new ProvinciaDto { IdProvincia = 12456, Descripcion = "Misiones" });
            // Sorting by Descripcion means the order of the Add calls above does not affect the
            // order of the list.
            Provincias = Provincias.OrderBy(p => p.Descripcion).ToList();
        }

        private ProvinciaDto? ObtenerProvincia()
        {
            // An empty session value, non-numeric text and an id not in the list all yield null
            // rather than throwing. "12441" parses and matches the Córdoba entry, while "abc"
            // fails TryParse and returns null.
            if (string.IsNullOrWhiteSpace(App.Sesion.IdProvincia))
                return null;

            int idProvincia = 0;

            if (!int.TryParse(App.Sesion.IdProvincia, out idProvincia))
                return null;

            return Provincias!.FirstOrDefault(p => p.IdProvincia == idProvincia);
        }
    }
}
