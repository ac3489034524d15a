/*
 * Collects advanced search filters and runs a Localizador search with them. Datos may be replaced
 * by Shell through the DatosBusquedaAvanzada query key, and Categorias and Provincias are fixed
 * lists for the pickers. Buscar copies the filters into a request marked EsBusquedaAvanzada and
 * hands it to LocalizadorViewModel.MostrarResultados, which opens the results page. Every failure
 * is turned into an alert or a return to login here.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Models.Localizador;
using TalsaVan.Mobile.App.Models.Shared;
using TalsaVan.Mobile.App.Services.Pelvelix.Localizador;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;

namespace TalsaVan.Mobile.App.ViewModels.Localizador;

[QueryProperty(nameof(Datos), "DatosBusquedaAvanzada")]
public partial class BusquedaAvanzadaViewModel : BaseViewModel
{
    #region Campos

    private readonly LocalizadorService localizadorService;

    [ObservableProperty]
    private DatosBusquedaAvanzada datos;

    public IList<CategoriaDto> Categorias { get; private set; }

    public IList<ProvinciaDto> Provincias { get; private set; }

    #endregion

    #region Metodos

    public BusquedaAvanzadaViewModel(LocalizadorService localizadorService)
    {
        this.localizadorService = localizadorService;
        Title = "Búsqueda Avanzada";
        // Empty filters when the page is opened without parameters (from Perfil); the results
        // page passes the search already made.
        Datos = new DatosBusquedaAvanzada();
        // Value ("PERSONAS" or "EMPRESAS") is what the request sends as Categoria.
        Categorias = new List<CategoriaDto>
        {
            new CategoriaDto { Value = "PERSONAS", Texto = "Personas" },
            new CategoriaDto { Value = "EMPRESAS", Texto = "Empresas" }
        };
        Provincias = CuentaHelper.CargarProvincias();
    }

    [RelayCommand]
    private async Task Buscar()
    {
        try
        {
            // IsBusy is set before the request and cleared in finally, whichever way the search
            // ends.
            IsBusy = true;
            // Category and province are sent as their Value and IdProvincia; when one is not
            // selected, the ?. operator sends null.
            var pedido = new PedidoLocalizadorDto
            {
                Documento = Datos.Documento,
                Denominacion = Datos.Denominacion,
                Categoria = Datos.Categoria?.Value,
                EdadDesde = Datos.EdadDesde,
                EdadHasta = Datos.EdadHasta,
                AnioNacimiento = Datos.AnioNacimiento,
                Provincia = Datos.Provincia?.IdProvincia,
                Localidad = Datos.Localidad,
                DenominacionEmpleador = Datos.Empleador,
                EsBusquedaAvanzada = true
            };
            await LocalizadorViewModel.MostrarResultados(localizadorService, pedido);
        }
        catch (SinInternetException exception)
        {
            await DisplayHelper.DisplayAlert(exception);
        }
        catch (LimiteUsoDiarioException exception)
        {
            // The daily limit gets a fixed message naming the 24-hour wait instead of the
            // exception's own text.
            await DisplayHelper.DisplayAlert("Has llegado al límite de consultas realizadas de Informes de Terceros. Por favor, intentá nuevamente luego de cumplidas 24 hs.");
        }
        catch (SesionVencidaException exception)
        {
            await DisplayHelper.DisplayAlert(exception, "Sesión vencida");
            // An expired session has its stored data cleared before the app returns to login.
            App.Sesion.LimpiarDatos();
            await Navegacion.IrALogin();
        }
        catch (Exception exception)
        {
            // Any other failure, including one from MostrarResultados' navigation, shows a generic
            // message.
            await DisplayHelper.DisplayAlert("Ocurrió un problema al obtener resultados del Localizador. Por favor, intentá nuevamente más tarde.");
        }
        finally
        {
            IsBusy = false;
        }
    }

    #endregion
}
