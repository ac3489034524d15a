/*
 * Request returning the SMS code for the identification it names.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.AltaDesafio
{
    public class PedidoAltaCelularTokenDto
    {
        public int IdIdentificacion { get; set; }
        public string TokenSms { get; set; }
    }
}
