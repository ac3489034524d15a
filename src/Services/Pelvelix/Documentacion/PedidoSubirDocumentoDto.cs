/*
 * Upload request: type and category ids, a name and a Cuit, and a list of pages. Each page holds
 * its content as a string in Data, along with a page number and a Formato value.
 */
using System.Collections.Generic;

namespace TalsaVan.Mobile.App.Services.Pelvelix.Documentacion
{
    public class PedidoSubirDocumentoDto
    {
        public int IdTipoDocumento { get; set; }
        public int IdCategoriaDocumento { get; set; }
        public string Nombre { get; set; }
        public string Cuit { get; set; }
        public IList<PaginaDocumentoDto> Paginas { get; set; }
    }

    public class PaginaDocumentoDto
    {
        public string Data { get; set; }
        public int NumeroPagina { get; set; }
        public string Formato { get; set; }
    }
}
