/*
 * First and last name sent by GuardarRazonSocial.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.MiCuenta
{
    public class PedidoMiCuentaNombreDto
    {
        public string Nombre { get; set; }
        public string Apellido { get; set; }
    }
}
