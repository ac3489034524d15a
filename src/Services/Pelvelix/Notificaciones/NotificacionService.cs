/*
 * Wraps the notification endpoints on top of BaseService: a GET for the current list, a POST that
 * marks one as read, and a POST that fetches more. Non-success statuses become a generic
 * Exception, while typed exceptions from BaseService pass through unchanged.
 */
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Services.Dispositivo;
using Newtonsoft.Json;

namespace TalsaVan.Mobile.App.Services.Pelvelix.Notificaciones
{
    public class NotificacionService : BaseService
    {
        public NotificacionService(IConnectivity connectivity, DispositivoService dispositivoService)
            : base(connectivity, dispositivoService)
        {
        }

        public async Task<RespuestaNotificacionesDto> ObtenerNotificaciones()
        {
            var url = $"{Constantes.UrlServicioTalsaVan}/notificaciones";
            // Called without data, so no ?t= query is added to the url.
            var response = await GetAsync(url);
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception("Ocurrió un problema al obtener las notificaciones.");
            }
            var contenido = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<RespuestaNotificacionesDto>(contenido);
        }

        public async Task MarcarNotificacionesLeida(PedidoNotificacionesLeidaDto pedido)
        {
            var url = $"{Constantes.UrlServicioTalsaVan}/notificaciones/notificacionLeida";
            // ConfigureAwait(false) lets the rest run off the caller's context; nothing after it
            // touches UI state.
            var response = await PostAsync(url, pedido).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception("Ocurrió un problema al actualizar la notificacion.");
            }
        }

        public async Task<RespuestaNotificacionesDto> ObtenerMasNotificaciones(PedidoNotificacionesVerMasDto pedido)
        {
            var url = $"{Constantes.UrlServicioTalsaVan}/notificaciones/verMas";
            // Sends IdUltimaNotificacion and reads back the same RespuestaNotificacionesDto shape
            // as ObtenerNotificaciones.
            var response = await PostAsync(url, pedido);
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception("Ocurrió un problema al obtener las notificaciones.");
            }
            var contenido = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<RespuestaNotificacionesDto>(contenido);
        }
    }
}
