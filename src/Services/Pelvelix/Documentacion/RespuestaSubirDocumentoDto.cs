/*
 * Upload reply: a success flag and the id given to the stored document.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Documentacion
{
    public class RespuestaSubirDocumentoDto
    {
        public bool ResultadoOk { get; set; }
        public int IdDocumentacion { get; set; }
    }
}
