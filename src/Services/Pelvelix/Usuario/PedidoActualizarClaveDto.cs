/*
 * Request body for UsuarioService.ActualizarClave: IdUsuario and ClaveNueva.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Usuario
{
    public class PedidoActualizarClaveDto
    {
        public int IdUsuario { get; set; }
        public string ClaveNueva { get; set; }
    }
}
