/*
 * Lists document categories and uploads documents. ObtenerTiposDocumento issues a GET with no
 * payload, and SubirDocumento posts a document with its pages. Both throw a plain Exception on any
 * non-success status and otherwise deserialize the JSON body.
 */
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Services.Dispositivo;
using Microsoft.Maui.Networking;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace TalsaVan.Mobile.App.Services.Pelvelix.Documentacion
{
    public class DocumentacionService : BaseService
    {
        public DocumentacionService(IConnectivity connectivity, DispositivoService dispositivoService) : base(connectivity, dispositivoService) { }

        public async Task<RespuestaTiposDocumentacionDto> ObtenerTiposDocumento()
        {
            var endpoint = $"{Constantes.UrlServicioTalsaVan}/documentacion/obtenertipos";

            // Passes null as the payload because this request carries no parameters.
            var serviceResult = await GetAsync(endpoint, null);

            if (!serviceResult.IsSuccessStatusCode)
            {
                throw new Exception("Ocurrió un problema al obtener los tipos de documentos.");
            }

            return JsonConvert.DeserializeObject<RespuestaTiposDocumentacionDto>(await serviceResult.Content.ReadAsStringAsync());
        }

        public async Task<RespuestaSubirDocumentoDto> SubirDocumento(PedidoSubirDocumentoDto pedido)
        {
            var endpoint = $"{Constantes.UrlServicioTalsaVan}/documentacion/subirdocumento";

            var serviceResult = await PostAsync(endpoint, pedido);

            if (!serviceResult.IsSuccessStatusCode)
            {
                throw new Exception("Ocurrió un problema al enviar el documento.");
            }

            // A JSON null body yields null here, so check the result before reading ResultadoOk.
            return JsonConvert.DeserializeObject<RespuestaSubirDocumentoDto>(await serviceResult.Content.ReadAsStringAsync());
        }
    }
}
