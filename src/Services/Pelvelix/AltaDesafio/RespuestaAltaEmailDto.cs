/*
 * Reply to sending the email code, with a sent flag, an EmailPrefijo value and two flags on
 * whether the address may be used.
 */
using Newtonsoft.Json;

namespace TalsaVan.Mobile.App.Services.Pelvelix.AltaDesafio
{
    public class RespuestaAltaEmailDto
    {
        public bool Enviado { get; set; }
        public string EmailPrefijo { get; set; }
        public bool PuedeUsarEmail { get; set; }
        public bool EmailPermitido { get; set; }
    }
}
