/*
 * Request body for ValidarCuestionarioVid: the IdConsultaVid and a list of RespuestaDto items.
 */
using TalsaVan.Mobile.App.Services.Pelvelix.AltaDesafio;

namespace TalsaVan.Mobile.App.Services.Pelvelix.Usuario
{
    public class PedidoValidarCuestionarioDto
    {
        public string IdConsultaVid { get; set; }
        public IList<RespuestaDto> Respuestas { get; set; }
    }
}
