/*
 * Collects a complaint about an address and sends it. The address arrives as a navigation query
 * parameter, Iniciar loads the complaint categories, and AdjuntarArchivos opens the upload page
 * for the chosen category. The ids of attached documents build up in DocumentosReclamoHelper,
 * whose list the constructor empties. EnviarReclamo posts the complaint with those ids, then tries
 * to save the same address to the account data, and copies it into the session only if that save
 * succeeds.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Services.Pelvelix.Documentacion;
using TalsaVan.Mobile.App.Services.Pelvelix.MiCuenta;
using TalsaVan.Mobile.App.Services.Pelvelix.Reclamos;
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;
using TalsaVan.Mobile.App.Views.Reclamos;
using System.Collections.ObjectModel;

namespace TalsaVan.Mobile.App.ViewModels.Reclamos
{
    [QueryProperty(nameof(Domicilio), nameof(Domicilio))]
    public partial class TipoReclamoViewModel : BaseViewModel
    {
        /// <summary>
        /// Filled once by Iniciar; while the list has items, later Iniciar calls skip the service
        /// request.
        /// </summary>
        public ObservableCollection<CategoriaDocumentacionDto> TiposReclamos { get; private set; }
        [ObservableProperty] DomicilioDto domicilio;
        [ObservableProperty] CategoriaDocumentacionDto tipo;
        [ObservableProperty] string detalleTipoReclamo;
        [ObservableProperty] string solicitud;
        [ObservableProperty] string documentosAdjuntos;
        [ObservableProperty] bool descripcionVisible;

        private readonly ReclamoService reclamoService;
        private readonly DocumentacionService documentacionService;
        private readonly MiCuentaService miCuentaService;

        public TipoReclamoViewModel(ReclamoService reclamoService, DocumentacionService documentacionService,
            MiCuentaService miCuentaService)
        {
            this.reclamoService = reclamoService;
            this.documentacionService = documentacionService;
            this.miCuentaService = miCuentaService;

            Title = "Reclamos";
            DescripcionVisible = false;
            TiposReclamos = [];
            // Each new instance starts with no attached documents, because the list is held by the
            // shared helper rather than by this view model.
            DocumentosReclamoHelper.VaciarDocumentos();
        }

        public async Task Iniciar()
        {
            try
            {
                // Returning here still runs finally, so the attached-documents summary is
                // refreshed on every Iniciar call, even when the categories are already loaded.
                if (TiposReclamos.Count > 0)
                {
                    return;
                }

                IsBusy = true;
                var respuesta = await documentacionService.ObtenerTiposDocumento();
                // Items are added to the existing collection rather than replacing it, so the
                // collection raises change notifications to whatever is bound to it.
                foreach (var tipo in respuesta.Categorias)
                {
                    TiposReclamos.Add(tipo);
                }
            }
            catch (SinInternetException ex)
            {
                await DisplayHelper.DisplayAlert(ex);
            }
            catch (Exception)
            {
                await DisplayHelper.DisplayAlert("No fue posible cargar los tipos de reclamos.\nPor favor, intentá más tarde.");
            }
            finally
            {
                ActualizarDocumentosAdjuntos();
                IsBusy = false;
            }
        }

        [RelayCommand]
        private async Task EnviarReclamo()
        {
            try
            {
                IsBusy = true;
                // The province description comes from the locally loaded province list, matched on
                // the address's province id.
                var provincia = CuentaHelper.CargarProvincias().FirstOrDefault(p => p.IdProvincia == Domicilio.IdProvincia).Descripcion;
                var request = new PedidoReclamoDto
                {
                    CodPostal = null,
                    Domicilio = ArmarDomicilio(),
                    Localidad = Domicilio.Localidad,
                    IdProvincia = Domicilio.IdProvincia.Value,
                    Provincia = provincia,
                    Solicitud = Normalizaciones.ToCamel(Solicitud),
                    Documentos = DocumentosReclamoHelper.ListaDocumentos.Select(id => new PedidoDocumentoDto { IdDocumentacion = id }).ToList(),
                };
                // The same address is prepared for the account data, reusing the document expiry,
                // email and phone already held in the session.
                var pedidoDireccion = new PedidoDatosMiCuentaDto
                {
                    FechaVencimientoDni = App.Sesion.FechaVencimientoDni,
                    Email = App.Sesion.Email,
                    Area = App.Sesion.Area,
                    Celular = App.Sesion.Celular,
                    Domicilio = Domicilio
                };
                
                var respuesta = await reclamoService.EnviarReclamo(request);

                // Ignora errores al guardar la dirección en Mi Cuenta
                try
                {
                    // Runs only after the complaint has been accepted; any failure here is
                    // swallowed so the complaint still reports success, and the session keeps its
                    // previous address and token.
                    var respuestaDatos = await miCuentaService.GuardarDatosMiCuenta(pedidoDireccion);

                    App.Sesion!.TokenUR = respuestaDatos.TokenUR;
                    App.Sesion!.Calle = Domicilio.Calle;
                    App.Sesion!.Numero = Domicilio.Numero;
                    App.Sesion!.Piso = Domicilio.Piso;
                    App.Sesion!.Depto = Domicilio.Depto;
                    App.Sesion!.Localidad = Domicilio.Localidad;
                    // Stored as text; a null province id becomes an empty string.
                    App.Sesion!.IdProvincia = Domicilio.IdProvincia.ToString();
                }
                catch (Exception) { }
                
                // Cleared only after a successful send, so a failed send keeps the attachments for
                // another try.
                DocumentosReclamoHelper.VaciarDocumentos();
                // The busy flag is dropped before the confirmation alert is awaited, so the
                // indicator is not shown while the alert is open.
                IsBusy = false;
                await DisplayHelper.DisplayAlert("Reclamo enviado", $"Tu reclamo ha sido enviado.\nEl número asignado es: {respuesta.IdReclamo}");
                await Navegacion.CambiarTab(ShellTemplate.Perfil, true);
            }
            catch (SinInternetException ex)
            {
                await DisplayHelper.DisplayAlert(ex);
            }
            catch (Exception)
            {
                await DisplayHelper.DisplayAlert("No fue posible enviar el reclamo.\nPor favor, intentá nuevamente.");
            }
            finally
            {
                IsBusy = false;
            }
        }

        [RelayCommand]
        private async Task AdjuntarArchivos()
        {
            // The selected category is passed to the upload page as its navigation parameter.
            await Navegacion.IrAPagina<SubirDocumentoReclamoPage>(Navegacion.ArmarParametros(Tipo));
        }

        private void ActualizarDocumentosAdjuntos()
        {
            // A count of 1 gives the singular text; a count of 3 gives "Se han agregado 3
            // documentos."; a count of 0 clears the label.
            var total = DocumentosReclamoHelper.CantidadDocumentos();
            if (total == 0)
            {
                DocumentosAdjuntos = string.Empty;
                return;
            }
            DocumentosAdjuntos = total == 1 ? $"Se ha agregado {total} documento." : $"Se han agregado {total} documentos.";
        }

        private string ArmarDomicilio()
        {
            var partes = new List<string>
            {
                !string.IsNullOrWhiteSpace(Domicilio.Calle) ? Domicilio.Calle : string.Empty,
                !string.IsNullOrWhiteSpace(Domicilio.Numero) ? Domicilio.Numero : string.Empty,
                !string.IsNullOrWhiteSpace(Domicilio.Piso) ? "Piso " + Domicilio.Piso : string.Empty,
                !string.IsNullOrWhiteSpace(Domicilio.Depto) ? "Depto " + Domicilio.Depto : string.Empty,
            };

            // Blank parts are left out of the join: Calle "Mitre", Numero "10", no Piso, Depto "B"
            // gives "Mitre 10 Depto B".
            var domicilio = string.Join(" ", partes.Where(parte => parte.Length > 0));

            // Returns null instead of text when nothing remains or the joined text reaches 101
            // characters, so at most 100 characters are ever sent.
            return string.IsNullOrWhiteSpace(domicilio) || domicilio.Length >= 101 ? null : domicilio;
        }

        partial void OnTipoChanged(CategoriaDocumentacionDto value)
        {
            // Generated hook that runs whenever Tipo changes; it shows that category's detail and
            // makes the description area visible.
            DetalleTipoReclamo = value.Detalle;
            DescripcionVisible = true;
        }
    }
}
