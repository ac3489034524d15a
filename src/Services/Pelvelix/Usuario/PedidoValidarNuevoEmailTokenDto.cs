/*
 * Request body for ValidarNuevoEmailToken, sending IdConsultaVid with TokenEmail, Documento, Email
 * and TokenCorto.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Usuario
{
    public class PedidoValidarNuevoEmailTokenDto
    {
        public string IdConsultaVid { get; set; }
        public string TokenEmail { get; set; }
        public string Documento { get; set; }
        public string Email { get; set; }
        public bool TokenCorto { get; set; }
    }
}
