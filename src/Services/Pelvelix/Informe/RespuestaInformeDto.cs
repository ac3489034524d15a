/*
 * Report reply: result items that each hold a prefix and HTML content, a URL for the full report,
 * and a credit flag and count.
 */
using System.Collections.Generic;

namespace TalsaVan.Mobile.App.Services.Pelvelix.Informe
{
    public class RespuestaInformeDto
    {
        public IList<ItemResultadoDto> Resultados { get; set; }
        public string UrlInformeCompleto { get; set; }
        public bool TieneCreditos { get; set; }
        public int Creditos { get; set; }
    }

    public class ItemResultadoDto
    {
        public string Prefijo { get; set; }
        public string ContenidoHtml { get; set; }
    }
}
