/*
 * Request body for MarcarNotificacionesLeida, naming one notification by Id.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Notificaciones
{
    public class PedidoNotificacionesLeidaDto
    {
        public int Id { get; set; }
    }
}
