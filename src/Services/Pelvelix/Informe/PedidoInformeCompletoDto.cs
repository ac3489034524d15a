/*
 * Request naming the document whose full report is fetched.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Informe
{
    public class PedidoInformeCompletoDto
    {
        public string Documento { get; set; }
    }
}
