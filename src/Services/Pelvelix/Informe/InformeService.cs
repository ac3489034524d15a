/*
 * Fetches and shares reports. ObtenerInforme posts a query and deserializes the results, and
 * CompartirInforme posts an email address and returns nothing. ObtenerInformeCompleto hands back
 * the raw HTTP response instead of parsing it. Every method throws a plain Exception on a
 * non-success status.
 */
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Services.Dispositivo;
using Microsoft.Maui.Networking;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace TalsaVan.Mobile.App.Services.Pelvelix.Informe
{
    public class InformeService : BaseService
    {
        public InformeService(IConnectivity connectivity, DispositivoService dispositivoService) : base(connectivity, dispositivoService) { }

        public async Task<RespuestaInformeDto> ObtenerInforme(PedidoInformeDto pedido)
        {
            var endpoint = $"{Constantes.UrlServicioTalsaVan}/informe";

            var serviceResult = await PostAsync(endpoint, pedido);

            if (!serviceResult.IsSuccessStatusCode)
            {
                throw new Exception("Ocurrió un problema al obtener el informe.");
            }

            // A JSON null body yields null, so check the result before reading Resultados or the
            // credit fields.
            return JsonConvert.DeserializeObject<RespuestaInformeDto>(await serviceResult.Content.ReadAsStringAsync());
        }

        public async Task CompartirInforme(PedidoCompartirInformeDto pedido)
        {
            var endpoint = $"{Constantes.UrlServicioTalsaVan}/informe/compartir";

            var serviceResult = await PostAsync(endpoint, pedido);

            if (!serviceResult.IsSuccessStatusCode)
            {
                throw new Exception("Ocurrió un problema al enviar el informe.");
            }
        }

        public async Task<HttpResponseMessage> ObtenerInformeCompleto(PedidoInformeCompletoDto pedido)
        {
            var endpoint = $"{Constantes.UrlServicioTalsaVan}/informecompleto";

            var response = await GetAsync(endpoint, pedido);

            if(!response.IsSuccessStatusCode)
            {
                // Disposed before throwing because no caller receives the response on this path.
                response.Dispose();
                throw new Exception("Ocurrió un problema al obtener el informe completo.");
            }

            // Returned with its content unread; on success the caller owns this message and must
            // read and dispose it.
            return response;
        }
    }
}
