/*
 * Runs a Localizador search by sending the filters through the inherited GetAsync and
 * deserializing the JSON reply. Any non-success status becomes a plain Exception.
 */
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Services.Dispositivo;
using TalsaVan.Mobile.App.Utils.Exceptions;
using Microsoft.Maui.Networking;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace TalsaVan.Mobile.App.Services.Pelvelix.Localizador
{
    public class LocalizadorService : BaseService
    {
        public LocalizadorService(IConnectivity connectivity, DispositivoService dispositivoService) : base(connectivity, dispositivoService) { }

        public async Task<RespuestaLocalizadorDto> Localizar(PedidoLocalizadorDto pedido)
        {
            var endpoint = $"{Constantes.UrlServicioTalsaVan}/localizador";

            // The whole filter object goes to GetAsync, with null fields included.
            var serviceResult = await GetAsync(endpoint, pedido);

            if (!serviceResult.IsSuccessStatusCode)
            {
                throw new Exception("Ocurrió un problema al obtener resultados del Localizador.");
            }

            // A JSON null reply yields null despite the list initializers on the response types.
            return JsonConvert.DeserializeObject<RespuestaLocalizadorDto>(await serviceResult.Content.ReadAsStringAsync());
        }
    }
}
