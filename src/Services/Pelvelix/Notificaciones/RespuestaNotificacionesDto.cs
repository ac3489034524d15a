/*
 * Deserialized result of both notification queries in NotificacionService.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Notificaciones
{
    public class RespuestaNotificacionesDto
    {
        /// <summary>
        /// A payload that omits Notificaciones still yields an empty list.
        /// </summary>
        public RespuestaNotificacionesDto()
        {
            this.Notificaciones = new List<NotificacionesDto>();
        }
        public IList<NotificacionesDto> Notificaciones { get; set; }
    }
}
