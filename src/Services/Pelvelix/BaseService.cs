/*
 * Sends requests to the TalsaVan backend along one shared path. It stops early without internet,
 * attaches the bearer token, app version and an encoded device header, and passes the payload
 * through Criptografia.Encriptar. It then turns key status codes into typed exceptions. PostAsync
 * sends data as a JSON body, while GetAsync turns it into a ?t= query value via SerializarData.
 * While a session is active, AnalizarRespuesta copies a new token from the X-Requested response
 * header into App.Sesion.TokenUR, so the next request sends it. Bodies marked application/enc are
 * replaced with their decrypted text, so derived services can deserialize JSON either way.
 */
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Services.Dispositivo;
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.Utils.Exceptions;
using Newtonsoft.Json;
using System.Net;
using System.Text;

namespace TalsaVan.Mobile.App.Services.Pelvelix
{
    public class BaseService
    {
        private readonly IConnectivity connectivity;
        private readonly DispositivoService dispositivoService;
        public BaseService(IConnectivity connectivity, DispositivoService dispositivoService)
        {
            this.connectivity = connectivity;
            this.dispositivoService = dispositivoService;
        }
        /// <summary>
        /// Throws SinInternetException before building a client when NetworkAccess is anything but
        /// Internet. The default completion option buffers the body, so callers can still read it
        /// after this client is disposed at method exit.
        /// </summary>
        public async Task<HttpResponseMessage> PostAsync(string url, object data)
        {
            if (connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                throw new SinInternetException("Hubo un problema con la conexión.\nPor favor, intentá nuevamente más tarde.");
            }
            using var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", $"Bearer {App.Sesion.TokenUR}");
            httpClient.DefaultRequestHeaders.Add("Version", dispositivoService.VersionApp);
            httpClient.DefaultRequestHeaders.Add("X-Requested", ArmarEncabezadoRequested());
            // The object is serialized with Newtonsoft, then encrypted, and labelled
            // application/enc.
            var content = new StringContent(Criptografia.Encriptar(JsonConvert.SerializeObject(data)), Encoding.UTF8, "application/enc");
            var response = await httpClient.PostAsync(url, content);
            // Conflict and Forbidden are tested before the session check, so they throw whether or
            // not anyone is logged in.
            if (response.StatusCode.Equals(HttpStatusCode.Conflict))
            {
                throw new VersionObsoletaException("Versión obsoleta. Por favor, actualiza la aplicación.");
            }
            if (response.StatusCode.Equals(HttpStatusCode.Forbidden))
            {
                throw new LimiteUsoDiarioException("Has alcanzado el limite de uso diario");
            }
            // A 401 becomes SesionVencidaException only while a session is active. Without a
            // session the 401 is returned, and UsuarioService maps it to
            // UnauthorizedAccessException. Any other status, success or error, still goes through
            // token rotation.
            if (App.Sesion.SesionIniciada())
            {
                if (response.StatusCode.Equals(HttpStatusCode.Unauthorized))
                {
                    throw new SesionVencidaException("Tu sesión ha expirado.");
                }
                AnalizarRespuesta(response);
            }
            // Decryption only runs once every status check has passed without throwing.
            if (DebeDesencriptar(response))
            {
                response.Content = new StringContent(Criptografia.Desencriptar(response.Content.ReadAsStringAsync().Result), Encoding.UTF8, "application/json");
            }
            return response;
        }

        /// <summary>
        /// Same pipeline as PostAsync. With data null the url is requested unchanged.
        /// </summary>
        public async Task<HttpResponseMessage> GetAsync(string url, object data = null)
        {
            if (connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                throw new SinInternetException("Hubo un problema con la conexión.\nPor favor, intentá nuevamente más tarde.");
            }
            using var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", $"Bearer {App.Sesion.TokenUR}");
            httpClient.DefaultRequestHeaders.Add("Version", dispositivoService.VersionApp);
            httpClient.DefaultRequestHeaders.Add("X-Requested", ArmarEncabezadoRequested());
            if (data != null)
            {
                // The url must carry no query string of its own, because ?t= is appended directly.
                var dataAux = Criptografia.Encriptar(SerializarData(data));
                url = $"{url}?t={dataAux}";
            }
            var response = await httpClient.GetAsync(url);
            if (response.StatusCode.Equals(HttpStatusCode.Conflict))
            {
                throw new VersionObsoletaException("Versión obsoleta. Por favor, actualiza la aplicación.");
            }
            if (response.StatusCode.Equals(HttpStatusCode.Forbidden))
            {
                throw new LimiteUsoDiarioException("Has alcanzado el limite de uso diario");
            }
            if (App.Sesion.SesionIniciada())
            {
                if (response.StatusCode.Equals(HttpStatusCode.Unauthorized))
                {
                    throw new SesionVencidaException("Tu sesión ha expirado.");
                }
                AnalizarRespuesta(response);
            }
            if (DebeDesencriptar(response))
            {
                response.Content = new StringContent(Criptografia.Desencriptar(response.Content.ReadAsStringAsync().Result), Encoding.UTF8, "application/json");
            }
            return response;
        }

        /// <summary>
        /// Returns false at the first missing piece: content, headers or content type. Otherwise it
        /// matches application/enc case-insensitively anywhere in the header text, so
        /// 'Application/Enc; charset=utf-8' qualifies.
        /// </summary>
        bool DebeDesencriptar(HttpResponseMessage response)
        {
            if (response.Content == null)
            {
                return false;
            }
            if (response.Content.Headers == null)
            {
                return false;
            }
            if (response.Content.Headers.ContentType == null)
            {
                return false;
            }
            return response.Content.Headers.ContentType.ToString().IndexOf("application/enc", StringComparison.InvariantCultureIgnoreCase) > -1;
        }

        /// <summary>
        /// Reflects the object's public properties into name=value pairs joined by &amp;. For
        /// example, Id = 7 and Texto = null give 'Id=7&amp;Texto=', and an object with no
        /// properties gives an empty string.
        /// </summary>
        string SerializarData(object obj)
        {
            IList<string> pares = new List<string>();
            foreach (var prop in obj.GetType().GetProperties())
            {
                pares.Add($"{prop.Name}={prop.GetValue(obj)}");
            }
            return string.Join("&", pares);
        }

        /// <summary>
        /// Reads only the first X-Requested value. The session token is replaced when that value
        /// differs, and left as is when the header is absent.
        /// </summary>
        private void AnalizarRespuesta(HttpResponseMessage response)
        {
            if (response.Headers == null
                || !response.Headers.TryGetValues("X-Requested", out IEnumerable<string> values))
            {
                return;
            }
            var new_token = values.First();
            if (App.Sesion.TokenUR.Equals(new_token))
            {
                return;
            }
            App.Sesion.TokenUR = new_token;
        }

        /// <summary>
        /// Starts from the device Uuid and, with a session, prefixes Documento and a bar. Uuid
        /// 'abc' with Documento '123' gives '123|abc' before both encoding steps.
        /// </summary>
        private string ArmarEncabezadoRequested()
        {
            string encabezado = dispositivoService.Uuid;
            if (App.Sesion.SesionIniciada())
            {
                encabezado = $"{App.Sesion.Documento}|{encabezado}";
            }
            return Criptografia.Encriptar(Normalizaciones.EncriptarTexto(encabezado));
        }
    }
}
