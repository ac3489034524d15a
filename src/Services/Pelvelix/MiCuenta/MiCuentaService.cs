/*
 * Reads and updates the user's account. ObtenerDatosMiCuenta fetches the profile with a GET, and
 * the other methods post name, profile, email and phone changes. The email and phone flows each
 * have a send call and a token call. The send replies carry an IdConsultaVid, and the token
 * requests have a field for it. Each method throws a plain Exception on a non-success status and
 * otherwise deserializes the JSON body.
 */
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Services.Dispositivo;
using TalsaVan.Mobile.App.Utils.Exceptions;
using Microsoft.Maui.Networking;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace TalsaVan.Mobile.App.Services.Pelvelix.MiCuenta
{
    public class MiCuentaService : BaseService
    {
        public MiCuentaService(IConnectivity connectivity, DispositivoService dispositivoService) : base(connectivity, dispositivoService) { }

        public async Task<RespuestaDatosMiCuentaDto> ObtenerDatosMiCuenta()
        {
            var endpoint = $"{Constantes.UrlServicioTalsaVan}/micuenta";

            // Passes null because this request carries no parameters.
            var serviceResult = await GetAsync(endpoint, null);

            if (!serviceResult.IsSuccessStatusCode)
            {
                throw new Exception("Ocurrió un problema al buscar lo datos de la cuenta.");
            }

            return JsonConvert.DeserializeObject<RespuestaDatosMiCuentaDto>(await serviceResult.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Guarda la Razón Social o el Nombre y Apellido de la cuenta.
        /// </summary>
        public async Task<RespuestaMiCuentaNombreDto> GuardarRazonSocial(PedidoMiCuentaNombreDto pedido)
        {
            var endpoint = $"{Constantes.UrlServicioTalsaVan}/micuenta/razonsocial";

            var serviceResult = await PostAsync(endpoint, pedido);

            if (!serviceResult.IsSuccessStatusCode)
            {
                throw new Exception("Ocurrió un problema al enviar el email.");
            }

            // A JSON null body yields null, so check the result before reading Valido.
            return JsonConvert.DeserializeObject<RespuestaMiCuentaNombreDto>(await serviceResult.Content.ReadAsStringAsync());
        }

        public async Task<RespuestaMiCuentaGuardarDatosDto> GuardarDatosMiCuenta(PedidoDatosMiCuentaDto pedido)
        {
            var endpoint = $"{Constantes.UrlServicioTalsaVan}/micuenta/guardardatos";

            var serviceResult = await PostAsync(endpoint, pedido);

            if (!serviceResult.IsSuccessStatusCode)
            {
                throw new Exception("Ocurrió un problema al enviar los datos de la cuenta.");
            }

            // The reply carries a TokenUR, as the email-token reply does. Nothing here stores it,
            // so the caller must keep it if it is needed.
            return JsonConvert.DeserializeObject<RespuestaMiCuentaGuardarDatosDto>(await serviceResult.Content.ReadAsStringAsync());
        }

        public async Task<RespuestaMiCuentaEmailDto> EnviarEmail(PedidoMiCuentaEmailDto pedido)
        {
            var endpoint = $"{Constantes.UrlServicioTalsaVan}/micuenta/email";

            // The reply holds the IdConsultaVid that PedidoMiCuentaEmailTokenDto has a field for,
            // so the caller must keep it for EnviarEmailToken.
            var serviceResult = await PostAsync(endpoint, pedido);

            if (!serviceResult.IsSuccessStatusCode)
            {
                throw new Exception("Ocurrió un problema al enviar el email.");
            }

            return JsonConvert.DeserializeObject<RespuestaMiCuentaEmailDto>(await serviceResult.Content.ReadAsStringAsync());
        }

        public async Task<RespuestaMiCuentaEmailTokenDto> EnviarEmailToken(PedidoMiCuentaEmailTokenDto pedido)
        {
            var endpoint = $"{Constantes.UrlServicioTalsaVan}/micuenta/emailtoken";

            // The request has fields for the IdConsultaVid returned by EnviarEmail, the address
            // and the received code.
            var serviceResult = await PostAsync(endpoint, pedido);

            if (!serviceResult.IsSuccessStatusCode)
            {
                throw new Exception("Ocurrió un problema al enviar el token del email.");
            }

            return JsonConvert.DeserializeObject<RespuestaMiCuentaEmailTokenDto>(await serviceResult.Content.ReadAsStringAsync());
        }

        public async Task<RespuestaMiCuentaTelefonoDto> EnviarTelefono(PedidoMiCuentaTelefonoDto pedido)
        {
            var endpoint = $"{Constantes.UrlServicioTalsaVan}/micuenta/celular";

            // The reply holds an IdConsultaVid that the caller needs for EnviarTelefonoToken.
            var serviceResult = await PostAsync(endpoint, pedido);

            if (!serviceResult.IsSuccessStatusCode)
            {
                throw new Exception("Ocurrió un problema al enviar el celular.");
            }

            return JsonConvert.DeserializeObject<RespuestaMiCuentaTelefonoDto>(await serviceResult.Content.ReadAsStringAsync());
        }

        public async Task<RespuestaMiCuentaTelefonoTokenDto> EnviarTelefonoToken(PedidoMiCuentaTelefonoTokenDto pedido)
        {
            var endpoint = $"{Constantes.UrlServicioTalsaVan}/micuenta/celulartoken";

            // The request has fields for that IdConsultaVid, the area code and number, and the
            // received code.
            var serviceResult = await PostAsync(endpoint, pedido);

            if (!serviceResult.IsSuccessStatusCode)
            {
                throw new Exception("Ocurrió un problema al enviar el celular.");
            }

            return JsonConvert.DeserializeObject<RespuestaMiCuentaTelefonoTokenDto>(await serviceResult.Content.ReadAsStringAsync());
        }
    }
}
