/*
 * Request returning the email code for the identification it names.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.AltaDesafio
{
    public class PedidoAltaEmailTokenDto
    {
        public int IdIdentificacion { get; set; }
        public string TokenEmail { get; set; }
    }
}
