/*
 * Phone number, as area code and number, sent by EnviarTelefono.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.MiCuenta
{
    public class PedidoMiCuentaTelefonoDto
    {
        public string CodArea { get; set; }
        public string Numero { get; set; }
    }
}
