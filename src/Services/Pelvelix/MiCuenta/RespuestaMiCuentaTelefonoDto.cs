/*
 * Phone send reply: a query id for the token step, a sent flag and an SMS prefix.
 */
using Newtonsoft.Json;

namespace TalsaVan.Mobile.App.Services.Pelvelix.MiCuenta
{
    public class RespuestaMiCuentaTelefonoDto
    {
        public string IdConsultaVid { get; set; }
        public bool Enviado { get; set; }
        public string SmsPrefijo { get; set; }
    }
}
