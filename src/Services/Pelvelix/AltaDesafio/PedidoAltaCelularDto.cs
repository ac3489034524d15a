/*
 * Request that sends a phone number, split into area code and number.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.AltaDesafio
{
    public class PedidoAltaCelularDto
    {
        public int IdIdentificacion { get; set; }
        public string CodArea { get; set; }
        public string Numero { get; set; }
    }
}
