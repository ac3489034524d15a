/*
 * Reply to DNI validation: a Validado outcome and a Bloqueado flag.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.AltaDesafio
{
    public class RespuestaAltaValidarDniDto
    {
        public bool Validado { get; set; }
        public bool Bloqueado { get; set; }
    }
}
