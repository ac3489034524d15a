/*
 * Request body for GenerarCuestionarioVid, naming the user by IdUsuario.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Usuario
{
    public class PedidoGenerarCuestionarioDto
    {
        public int IdUsuario { get; set; }
    }
}
