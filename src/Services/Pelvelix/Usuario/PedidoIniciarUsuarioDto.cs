/*
 * Request body for Iniciar, sending the device Uuid and TokenNotificacion.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Usuario
{
    public class PedidoIniciarUsuarioDto
    {
        public string Uuid { get; set; }
        public string TokenNotificacion { get; set; }
    }
}
