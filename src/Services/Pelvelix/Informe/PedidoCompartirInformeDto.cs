/*
 * Request naming the email address a report is shared to.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Informe
{
    public class PedidoCompartirInformeDto
    {
        public string Email { get; set; }
    }
}
