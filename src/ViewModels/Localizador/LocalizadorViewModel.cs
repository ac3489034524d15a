/*
 * Runs the simple third-party search and turns the server's answer into the data for the results
 * page. Buscar checks the text, splits it into a document and a denomination, and passes a request
 * to MostrarResultados; the advanced search calls the same static method. MostrarResultados maps
 * each result through ArmarResultado and navigates. Each caller turns failures into a field
 * message, an alert or a return to login. Actualizar refreshes the credit text from the session.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Models.Localizador;
using TalsaVan.Mobile.App.Services.Pelvelix.Localizador;
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;
using TalsaVan.Mobile.App.Views.Localizador;

namespace TalsaVan.Mobile.App.ViewModels.Localizador;

public partial class LocalizadorViewModel : BaseViewModel
{
    #region Campos

    private readonly LocalizadorService localizadorService;

    [ObservableProperty]
    private string creditos;

    [ObservableProperty]
    private string busqueda;

    [ObservableProperty]
    private string mensajeError;

    #endregion

    #region Metodos

    public LocalizadorViewModel(LocalizadorService localizadorService)
    {
        this.localizadorService = localizadorService;
        Title = "Informes de Terceros";
    }

    /// <summary>
    /// Example: 1 credit gives "1 crédito" and 3 give "3 créditos", in lower case because
    /// mayusculas is false.
    /// </summary>
    public void Actualizar()
    {
        // Credits are re-read from the session on each call, since a third-party report may have
        // spent some since the page was last shown.
        Creditos = LocalizadorHelper.FormatearCreditos(App.Sesion.Creditos, false);
    }

    [RelayCommand]
    private async Task Buscar()
    {
        try
        {
            // Cleared first, so a message from an earlier attempt disappears as soon as a new one
            // starts.
            MensajeError = string.Empty;
            // Blank text stops here with a field message and no request, before IsBusy is set.
            if (string.IsNullOrWhiteSpace(Busqueda))
            {
                MensajeError = "Ingresá el DNI, CUIT, nombre o razón social.";
                return;
            }

            // Splits the text into one document and the remaining words; more than one document
            // throws LocalizadorException.
            Normalizaciones.ObtenerDatosDeString(Busqueda, out var documento, out var denominacion);

            // Set only after the local checks pass, so input errors never show the busy state.
            IsBusy = true;
            var pedido = new PedidoLocalizadorDto
            {
                Documento = documento,
                Denominacion = denominacion,
                EsBusquedaAvanzada = false
            };
            await MostrarResultados(localizadorService, pedido);
        }
        catch (LocalizadorException exception)
        {
            // The splitting error's message is shown under the field instead of in an alert.
            MensajeError = exception.Message;
        }
        catch (SinInternetException exception)
        {
            await DisplayHelper.DisplayAlert(exception);
        }
        catch (LimiteUsoDiarioException exception)
        {
            await DisplayHelper.DisplayAlert("Has llegado al límite de consultas realizadas de Informes de Terceros. Por favor, intentá nuevamente luego de cumplidas 24 hs.");
        }
        catch (SesionVencidaException exception)
        {
            await DisplayHelper.DisplayAlert(exception, "Sesión vencida");
            App.Sesion.LimpiarDatos();
            await Navegacion.IrALogin();
        }
        catch (Exception exception)
        {
            await DisplayHelper.DisplayAlert("Ocurrió un problema al obtener resultados del Localizador. Por favor, intentá nuevamente más tarde.");
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Runs the search and opens the results page. Shared with the advanced search, which only
    /// builds a different request; the callers handle the errors.
    /// </summary>
    internal static async Task MostrarResultados(LocalizadorService localizadorService, PedidoLocalizadorDto pedido)
    {
        var respuesta = await localizadorService.Localizar(pedido);

        // Results keep the server's order. Documento and Denominacion come from the request, not
        // the answer, so the results page sees what was searched.
        var datos = new DatosResultadoLocalizadorDto
        {
            Resultados = respuesta.Resultados.Select(ArmarResultado).ToList(),
            Documento = pedido.Documento,
            Denominacion = pedido.Denominacion
        };

        await Navegacion.IrAPagina<ResultadoLocalizadorPage>(Navegacion.ArmarParametros(datos));
    }

    /// <summary>
    /// Copies one server result into the display model, adding a formatted document from
    /// DocumentosHelper.Formatear and the first address line as TextoDireccion.
    /// </summary>
    private static ResultadoLocalizador ArmarResultado(ResultadoLocalizadorDto dto)
    {
        // Each address is copied field by field in the server's order, and that order decides
        // which address the row shows.
        var resultado = new ResultadoLocalizador
        {
            Documento = dto.Documento,
            DocumentoFormateado = DocumentosHelper.Formatear(dto.Documento),
            Denominacion = dto.Denominacion,
            IdActividad = dto.IdActividad,
            Actividad = dto.Actividad,
            IdProvincia = dto.IdProvincia,
            Provincia = dto.Provincia,
            Edad = dto.Edad,
            Domicilios = dto.Domicilios.Select(d => new DomicilioLocalizador
            {
                Direccion = d.Direccion,
                IdProvincia = d.IdProvincia,
                Provincia = d.Provincia,
                EsAfip = d.EsAfip,
                Localidad = d.Localidad
            }).ToList()
        };

        // The list row shows the first address with its locality, e.g. "Av. Siempreviva 742, Rosario".
        var domicilio = resultado.Domicilios.FirstOrDefault();
        // With no addresses, TextoDireccion is left unset.
        if (domicilio != null)
        {
            // Blank parts are dropped before joining, so there is never a stray comma. A
            // locality-only address gives "Rosario", and a street-only one gives "Av. Siempreviva
            // 742".
            resultado.TextoDireccion = string.Join(", ", new[] { domicilio.Direccion, domicilio.Localidad }.Where(t => !string.IsNullOrWhiteSpace(t)));
        }

        return resultado;
    }

    #endregion
}
