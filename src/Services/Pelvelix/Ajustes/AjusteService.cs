/*
 * Wraps the settings endpoints. ObtenerAjustes reads settings through the inherited GetAsync and
 * deserializes the JSON body, while GuardarAjustes posts them and returns nothing. Failures become
 * exceptions rather than null results, so callers must catch them.
 */
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Services.Dispositivo;
using Microsoft.Maui.Networking;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Threading.Tasks;

namespace TalsaVan.Mobile.App.Services.Pelvelix.Ajustes
{
    public class AjusteService : BaseService
    {
        public AjusteService(IConnectivity connectivity, DispositivoService dispositivoService) : base(connectivity, dispositivoService) { }

        public async Task<RespuestaObtenerAjustesDto> ObtenerAjustes(PedidoObtenerAjustesDto pedido)
        {
            var endpoint = $"{Constantes.UrlServicioTalsaVan}/ajustes/obtener";

            var serviceResult = await GetAsync(endpoint, pedido);

            // This check comes before the general success test because a 401 also fails
            // IsSuccessStatusCode. If the two were swapped, a 401 would become the generic
            // Exception and callers could no longer tell an authorization failure apart.
            if (serviceResult.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedAccessException("El usuario no está autorizado.");
            }

            if (!serviceResult.IsSuccessStatusCode)
            {
                throw new Exception("Ocurrió un problema al obtener los ajustes.");
            }

            return JsonConvert.DeserializeObject<RespuestaObtenerAjustesDto>(await serviceResult.Content.ReadAsStringAsync());
        }

        public async Task GuardarAjustes(PedidoGuardarAjustesDto pedido)
        {
            var endpoint = $"{Constantes.UrlServicioTalsaVan}/ajustes/guardar";

            var serviceResult = await PostAsync(endpoint, pedido);

            // A 401 gets no special type here and surfaces as the generic Exception.
            if (!serviceResult.IsSuccessStatusCode)
            {
                throw new Exception("Ocurrió un problema al guardar los ajustes.");
            }
        }
    }
}
