/*
 * Posts a PedidoReclamoDto to the reclamos endpoint via BaseService.PostAsync and returns the
 * deserialized RespuestaReclamoDto.
 */
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Services.Dispositivo;
using Newtonsoft.Json;

namespace TalsaVan.Mobile.App.Services.Pelvelix.Reclamos
{
    public class ReclamoService : BaseService
    {
        public ReclamoService(IConnectivity connectivity, DispositivoService dispositivoService)
            : base(connectivity, dispositivoService)
        {
        }

        public async Task<RespuestaReclamoDto> EnviarReclamo(PedidoReclamoDto pedido)
        {
            var url = $"{Constantes.UrlServicioTalsaVan}/reclamos";
            var response = await PostAsync(url, pedido);
            // Non-success becomes a generic Exception, while BaseService's typed exceptions such
            // as SinInternetException reach the caller unchanged.
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception("Ocurrió un problema al enviar el reclamo.");
            }
            var contenido = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<RespuestaReclamoDto>(contenido);
        }
    }
}
