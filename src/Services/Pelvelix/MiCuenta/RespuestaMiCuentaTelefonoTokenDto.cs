/*
 * Phone code check reply; Valido reports the outcome.
 */
using Newtonsoft.Json;

namespace TalsaVan.Mobile.App.Services.Pelvelix.MiCuenta
{
    public class RespuestaMiCuentaTelefonoTokenDto
    {
        public bool Valido { get; set; }
    }
}
