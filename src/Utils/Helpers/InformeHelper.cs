using TalsaVan.Mobile.App.Services.Dispositivo;
using TalsaVan.Mobile.App.Services.Pdf;
using TalsaVan.Mobile.App.Services.Pelvelix.Informe;

namespace TalsaVan.Mobile.App.Utils.Helpers;

public static class InformeHelper
{
    /// <summary>
    /// Preferences key of the last full-report PDF saved, stored as "documento;nombre" so it can be
    /// deleted later with PdfService.EliminarPdf(documento, nombre).
    /// </summary>
    public static readonly string ClaveInformeCompleto = "InformeCompleto";

    /// <summary>
    /// Asks for a report and returns its HTML, the results' contents in the order received. The
    /// own report goes with an empty documento (TipoAcceso 1), a third party's with its documento
    /// (TipoAcceso 2). The credits left, which the server returns, are kept in the session.
    /// </summary>
    public static async Task<string> TraerInforme(InformeService informeService, DispositivoService dispositivoService, string denominacion, string documento)
    {
        var pedido = new PedidoInformeDto
        {
            Data = dispositivoService.Uuid,
            TipoAcceso = string.IsNullOrEmpty(documento) ? 1 : 2,
            Documento = documento,
            Denominacion = denominacion
        };

        var respuesta = await informeService.ObtenerInforme(pedido);
        App.Sesion.Creditos = respuesta.Creditos;

        return string.Concat(respuesta.Resultados?.Select(resultado => resultado.ContenidoHtml) ?? Enumerable.Empty<string>());
    }

    /// <summary>
    /// Downloads the full report (a PDF) of documento, saves it, remembers it under
    /// ClaveInformeCompleto and opens it.
    /// </summary>
    public static async Task VerInformeCompleto(string documento, InformeService informeService, PdfService pdfService)
    {
        using var respuesta = await informeService.ObtenerInformeCompleto(new PedidoInformeCompletoDto { Documento = documento });
        using var stream = new MemoryStream();
        await respuesta.Content.CopyToAsync(stream);

        var nombre = $"Informe_{documento}.pdf";
        pdfService.GuardarPdf(documento, nombre, stream);
        PreferenciasHelper.Guardar(ClaveInformeCompleto, $"{documento};{nombre}");
        pdfService.MostrarPdf(documento, nombre);
    }
}
