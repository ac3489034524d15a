/*
 * Request body for GenerarTokenVid: the user id, Email, and a phone split into CodArea and Numero.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Usuario
{
    public class PedidoConsultaVidDto
    {
        public int IdUsuario { get; set; }
        public string Email { get; set; }
        public string CodArea { get; set; }
        public string Numero { get; set; }
        public bool OrigenLogin { get; set; }
    }
}
