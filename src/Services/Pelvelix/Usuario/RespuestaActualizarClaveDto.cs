/*
 * Reply to ActualizarClave, with separate ActualizoClave and EsClaveNuevaValida flags.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Usuario
{
    public class RespuestaActualizarClaveDto
    {
        public bool ActualizoClave { get; set; }
        public bool EsClaveNuevaValida { get; set; }
    }
}
