/*
 * One document reference inside PedidoReclamoDto.Documentos, identified by IdDocumentacion.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Reclamos
{
    public class PedidoDocumentoDto
    {
        public int IdDocumentacion { get; set; }
    }
}
