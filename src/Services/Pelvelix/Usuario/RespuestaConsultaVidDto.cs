/*
 * Reply to GenerarTokenVid: an Enviado flag and IdConsultaVid, the field PedidoValidacionVidDto
 * also sends.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Usuario
{
    public class RespuestaConsultaVidDto
    {
        public bool Enviado { get; set; }
        public string IdConsultaVid { get; set; }
    }
}
