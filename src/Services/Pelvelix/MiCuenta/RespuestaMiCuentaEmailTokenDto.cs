/*
 * Email code check reply: the outcome plus a TokenUR string.
 */
using Newtonsoft.Json;

namespace TalsaVan.Mobile.App.Services.Pelvelix.MiCuenta
{
    public class RespuestaMiCuentaEmailTokenDto
    {
        public bool Valido { get; set; }
        public string TokenUR { get; set; }
    }
}
