/*
 * Drives the identity-verification sign-up. AltaVI posts personal data, and the later calls send
 * and check email and phone codes, validate the DNI, and fetch and answer a questionnaire; each of
 * those later requests carries an IdIdentificacion. Every method builds its endpoint from
 * Constantes.UrlServicioTalsaVan and sends the request through the inherited GetAsync or
 * PostAsync. Each throws on any non-success status and otherwise deserializes the JSON body into
 * its response type. Only AltaVI reacts to VersionObsoletaException, and nothing here enforces an
 * order between the calls.
 */
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Services.Dispositivo;
using TalsaVan.Mobile.App.Utils.Exceptions;
using Microsoft.Maui.Networking;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace TalsaVan.Mobile.App.Services.Pelvelix.AltaDesafio
{
    public class AltaDesafioService : BaseService
    {
        public AltaDesafioService(IConnectivity connectivity, DispositivoService dispositivoService) : base(connectivity, dispositivoService) { }

        public async Task<RespuestaAltaVIDto> AltaVI(PedidoAltaVIDto pedido)
        {
            // The try covers both the request and the parsing. A plain Exception raised on a
            // non-success status does not match the catch below, so it passes through untouched.
            try
            {
                var endpoint = $"{Constantes.UrlServicioTalsaVan}/vi/datospersonales";

                var serviceResult = await PostAsync(endpoint, pedido);

                if (!serviceResult.IsSuccessStatusCode)
                {
                    throw new Exception("Ocurrió un problema al validar los datos de identidad.");

                }

                // A body of JSON null deserializes to null, so callers must check the result
                // before reading its flags.
                return JsonConvert.DeserializeObject<RespuestaAltaVIDto>(await serviceResult.Content.ReadAsStringAsync());
            }
            catch (VersionObsoletaException)
            {
                // Navigation to the obsolete-version screen is awaited before the rethrow. The
                // bare throw keeps the original exception and stack trace, so callers still see
                // the failure after the screen changes.
                await Navegacion.IrAVersionObsoleta();
                throw;
            }
        }

        public async Task<RespuestaAltaEmailDto> AltaEmail(PedidoAltaEmailDto pedido)
        {
            var endpoint = $"{Constantes.UrlServicioTalsaVan}/vi/email";

            var serviceResult = await PostAsync(endpoint, pedido);

            if (!serviceResult.IsSuccessStatusCode)
            {
                throw new Exception("Ocurrió un problema al enviar el email.");

            }

            return JsonConvert.DeserializeObject<RespuestaAltaEmailDto>(await serviceResult.Content.ReadAsStringAsync());
        }

        public async Task<RespuestaAltaEmailTokenDto> AltaEmailToken(PedidoAltaEmailTokenDto pedido)
        {
            var endpoint = $"{Constantes.UrlServicioTalsaVan}/vi/emailtoken";

            var serviceResult = await PostAsync(endpoint, pedido);

            if (!serviceResult.IsSuccessStatusCode)
            {
                throw new Exception("Ocurrió un problema al validar el token del email.");

            }

            return JsonConvert.DeserializeObject<RespuestaAltaEmailTokenDto>(await serviceResult.Content.ReadAsStringAsync());
        }

        public async Task<RespuestaAltaCelularDto> AltaCelular(PedidoAltaCelularDto pedido)
        {
            var endpoint = $"{Constantes.UrlServicioTalsaVan}/vi/celular";

            var serviceResult = await PostAsync(endpoint, pedido);

            if (!serviceResult.IsSuccessStatusCode)
            {
                throw new Exception("Ocurrió un problema al enviar el código al celular.");

            }

            return JsonConvert.DeserializeObject<RespuestaAltaCelularDto>(await serviceResult.Content.ReadAsStringAsync());
        }

        public async Task<RespuestaAltaCelularTokenDto> AltaCelularToken(PedidoAltaCelularTokenDto pedido)
        {
            var endpoint = $"{Constantes.UrlServicioTalsaVan}/vi/celulartoken";

            var serviceResult = await PostAsync(endpoint, pedido);

            if (!serviceResult.IsSuccessStatusCode)
            {
                throw new Exception("Ocurrió un problema al validar el código del celular.");

            }

            return JsonConvert.DeserializeObject<RespuestaAltaCelularTokenDto>(await serviceResult.Content.ReadAsStringAsync());
        }

        public async Task<RespuestaAltaValidarDniDto> AltaValidarDni(PedidoAltaValidarDniDto pedido)
        {
            var endpoint = $"{Constantes.UrlServicioTalsaVan}/vi/validardni";

            var serviceResult = await PostAsync(endpoint, pedido);

            if (!serviceResult.IsSuccessStatusCode)
            {
                // Unlike its siblings, this method throws ApplicationException, so a caller can
                // catch DNI failures separately. ApplicationException derives from Exception, so a
                // catch of Exception placed before it would take it too.
                throw new ApplicationException("Ocurrió un problema al validar el dni.");
            }

            return JsonConvert.DeserializeObject<RespuestaAltaValidarDniDto>(await serviceResult.Content.ReadAsStringAsync());
        }

        public async Task<RespuestaCuestionarioDto> ObtenerCuestionario(PedidoCuestionarioDto pedido)
        {
            // Shares its URL with AltaCuestionario: this GET fetches the questions, and the POST
            // to the same path submits the answers.
            var endpoint = $"{Constantes.UrlServicioTalsaVan}/vi/cuestionario";

            var serviceResult = await GetAsync(endpoint, pedido);

            if (!serviceResult.IsSuccessStatusCode)
            {
                throw new Exception("Ocurrió un problema al obtener el cuestionario.");

            }

            return JsonConvert.DeserializeObject<RespuestaCuestionarioDto>(await serviceResult.Content.ReadAsStringAsync());
        }

        public async Task<ResultadoAltaCuestionarioDto> AltaCuestionario(PedidoAltaCuestionarioDto pedido)
        {
            // Same path as ObtenerCuestionario; only the use of PostAsync instead of GetAsync
            // separates submitting answers from fetching questions.
            var endpoint = $"{Constantes.UrlServicioTalsaVan}/vi/cuestionario";

            var serviceResult = await PostAsync(endpoint, pedido);

            if (!serviceResult.IsSuccessStatusCode)
            {
                throw new Exception("Ocurrió un problema al validar el código del celular.");

            }

            return JsonConvert.DeserializeObject<ResultadoAltaCuestionarioDto>(await serviceResult.Content.ReadAsStringAsync());
        }
    }
}
