// Part of the Pelvelix stand-in (see Program.cs): complaints and their documents (issue 10).
namespace Pelvelix;

public static class RutasReclamos
{
    public record PaginaDocumentoPedida(string Data, int NumeroPagina, string Formato);
    public record PedidoSubirDocumento(int IdTipoDocumento, int IdCategoriaDocumento, string Nombre, string Cuit, List<PaginaDocumentoPedida> Paginas);
    public record PedidoDocumento(int IdDocumentacion);
    public record PedidoReclamo(int IdProvincia, string Provincia, string Localidad, string Domicilio, string CodPostal, string Solicitud,
        List<PedidoDocumento> Documentos);

    public static void MapReclamos(WebApplication app, Estado estado)
    {
        // The complaint categories of the data file, with what each asks for (Detalle) and its document types.
        app.MapGet("documentacion/obtenertipos", () => new { Categorias = estado.CategoriasReclamo }).ConSesion();

        // Every page is kept decoded under the new document's id. No pages, a page that is not Base64 or an unknown
        // category gives ResultadoOk false.
        app.MapPost("documentacion/subirdocumento", (PedidoSubirDocumento p, HttpContext ctx) =>
        {
            var paginas = new List<PaginaDocumento>();
            try
            {
                paginas.AddRange((p.Paginas ?? []).OrderBy(pagina => pagina.NumeroPagina)
                    .Select(pagina => new PaginaDocumento(pagina.NumeroPagina, pagina.Formato, Convert.FromBase64String(pagina.Data ?? ""))));
            }
            catch (FormatException)
            {
                paginas.Clear();
            }
            if (paginas.Count == 0 || estado.CategoriasReclamo.All(c => c.Id != p.IdCategoriaDocumento))
            {
                return new { ResultadoOk = false, IdDocumentacion = 0 };
            }
            var documento = new DocumentoReclamo
            {
                Id = estado.Documentos.Count + 1,
                IdUsuario = ctx.Usuario().IdUsuario,
                IdCategoria = p.IdCategoriaDocumento,
                IdTipoDocumento = p.IdTipoDocumento,
                Nombre = p.Nombre,
                Paginas = paginas,
            };
            estado.Documentos[documento.Id] = documento;
            return new { ResultadoOk = true, IdDocumentacion = documento.Id };
        }).ConSesion();

        // The complaint is kept with its address, text and documents, and its number is the answer. A blank text or a
        // document that is not the user's is a 400.
        app.MapPost("reclamos", (PedidoReclamo p, HttpContext ctx) =>
        {
            var usuario = ctx.Usuario();
            var documentos = (p.Documentos ?? []).Select(d => d.IdDocumentacion).ToList();
            if (string.IsNullOrWhiteSpace(p.Solicitud)
                || documentos.Any(id => estado.Documentos.GetValueOrDefault(id)?.IdUsuario != usuario.IdUsuario))
            {
                return Results.BadRequest();
            }
            var reclamo = new Reclamo
            {
                Id = estado.Reclamos.Count + 1,
                IdUsuario = usuario.IdUsuario,
                Fecha = DateTime.Now,
                IdProvincia = p.IdProvincia,
                Provincia = p.Provincia,
                Localidad = p.Localidad,
                Domicilio = p.Domicilio,
                CodPostal = p.CodPostal,
                Solicitud = p.Solicitud,
                Documentos = documentos,
            };
            estado.Reclamos.Add(reclamo);
            return Results.Ok(new { IdReclamo = reclamo.Id });
        }).ConSesion();
    }
}

public record PaginaDocumento(int NumeroPagina, string Formato, byte[] Datos);

/// <summary>An uploaded document (documentacion/subirdocumento), its pages decoded.</summary>
public class DocumentoReclamo
{
    public int Id { get; set; }
    public int IdUsuario { get; set; }
    public int IdCategoria { get; set; }
    public int IdTipoDocumento { get; set; }
    public string Nombre { get; set; }
    public List<PaginaDocumento> Paginas { get; set; } = [];
}

/// <summary>A complaint filed (reclamos). Its Id is the number the app shows.</summary>
public class Reclamo
{
    public int Id { get; set; }
    public int IdUsuario { get; set; }
    public DateTime Fecha { get; set; }
    public int IdProvincia { get; set; }
    public string Provincia { get; set; }
    public string Localidad { get; set; }
    /// <summary>"Calle Numero Piso X Depto Y" as the app joins it; null when the app found it blank or too long.</summary>
    public string Domicilio { get; set; }
    public string CodPostal { get; set; }
    public string Solicitud { get; set; }
    public List<int> Documentos { get; set; } = [];
}
