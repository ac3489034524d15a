/*
 * Request sending an email address, with a token, for one identification.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.AltaDesafio
{
    public class PedidoAltaEmailDto
    {
        public int IdIdentificacion { get; set; }
        public string Email { get; set; }
        public string Token { get; set; }
    }
}
