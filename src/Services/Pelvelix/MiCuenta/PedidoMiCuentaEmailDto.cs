/*
 * Request carrying the email address sent by EnviarEmail.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.MiCuenta
{
    public class PedidoMiCuentaEmailDto
    {
        public string Email { get; set; }
    }
}
