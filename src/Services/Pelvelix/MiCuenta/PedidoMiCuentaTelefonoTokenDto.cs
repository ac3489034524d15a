/*
 * Token-step phone request: the query id from EnviarTelefono's reply, the area code and number,
 * and the received code.
 */
using Newtonsoft.Json;

namespace TalsaVan.Mobile.App.Services.Pelvelix.MiCuenta
{
    public class PedidoMiCuentaTelefonoTokenDto
    {
        public string IdConsultaVid { get; set; }
        public string CodArea { get; set; }
        public string Numero { get; set; }
        public string Token { get; set; }
    }
}
