/*
 * Reply to checking the SMS code; Valido reports the outcome.
 */
using Newtonsoft.Json;

namespace TalsaVan.Mobile.App.Services.Pelvelix.AltaDesafio
{
    public class RespuestaAltaCelularTokenDto
    {
        public bool Valido { get; set; }
    }
}
