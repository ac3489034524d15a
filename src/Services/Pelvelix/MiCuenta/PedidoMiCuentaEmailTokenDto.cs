/*
 * Token-step email request: the query id, the address and the received code.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.MiCuenta
{
    public class PedidoMiCuentaEmailTokenDto
    {
        public string IdConsultaVid { get; set; }
        public string Email { get; set; }
        public string TokenEmail { get; set; }
    }
}
