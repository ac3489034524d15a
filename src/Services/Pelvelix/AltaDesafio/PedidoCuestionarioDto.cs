/*
 * Request for the questionnaire, naming only the identification it belongs to.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.AltaDesafio
{
    public class PedidoCuestionarioDto
    {
        public int IdIdentificacion { get; set; }
    }
}
