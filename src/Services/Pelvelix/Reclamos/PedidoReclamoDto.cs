/*
 * Body that ReclamoService.EnviarReclamo encrypts and posts to the reclamos endpoint.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Reclamos
{
    public class PedidoReclamoDto
    {
        public int IdProvincia { get; set; }
        public string Provincia { get; set; }
        public string Localidad { get; set; }
        public string Domicilio { get; set; }
        public string CodPostal { get; set; }
        public string Solicitud { get; set; }
        public IList<PedidoDocumentoDto> Documentos { get; set; }

        /// <summary>
        /// Starts Documentos empty, so a claim without attachments serializes an empty array
        /// instead of null.
        /// </summary>
        public PedidoReclamoDto()
        {
            Documentos = new List<PedidoDocumentoDto>();
        }
    }
}
