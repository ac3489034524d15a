/*
 * Request body that ObtenerMasNotificaciones posts to the verMas endpoint.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Notificaciones
{
    public class PedidoNotificacionesVerMasDto
    {
        public int IdUltimaNotificacion { get; set; }
    }
}
