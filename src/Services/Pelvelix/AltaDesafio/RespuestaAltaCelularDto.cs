/*
 * Reply to sending the phone code: a sent flag, an SmsPrefijo value and a phone availability flag.
 */
using Newtonsoft.Json;

namespace TalsaVan.Mobile.App.Services.Pelvelix.AltaDesafio
{
    public class RespuestaAltaCelularDto
    {
        public bool Enviado { get; set; }
        public string SmsPrefijo { get; set; }
        public bool CelularDisponible { get; set; }
    }
}
