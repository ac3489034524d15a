/*
 * Reply to GuardarClave. TokenUR comes back here, and GuardarClave itself does not store it.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Usuario
{
    public class RespuestaCambiarClaveDto
    {
        public bool ActualizoClave { get; set; }
        public bool EsClaveActualValida { get; set; }
        public bool EsClaveNuevaValida { get; set; }
        public string TokenUR { get; set; }
    }
}
