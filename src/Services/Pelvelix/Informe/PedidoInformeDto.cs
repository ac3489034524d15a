/*
 * Report query: a Data string, an integer access type, a document and a Denominacion.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Informe
{
    public class PedidoInformeDto
    {
        public string Data { get; set; }
        public int TipoAcceso { get; set; }
        public string Documento { get; set; }
        public string Denominacion { get; set; }
    }
}
