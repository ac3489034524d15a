/*
 * Wraps the user and profile endpoints, each as one POST through BaseService.PostAsync. Any
 * non-success status becomes a plain Exception, and a successful body is deserialized into the
 * matching Respuesta DTO. Typed exceptions from BaseService, such as SinInternetException,
 * LimiteUsoDiarioException and SesionVencidaException, pass through unchanged. ExisteUsuario,
 * IniciarSesion and Iniciar also catch VersionObsoletaException, await
 * Navegacion.IrAVersionObsoleta, and rethrow. The other methods let it propagate without that
 * step.
 */
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Services.Dispositivo;
using TalsaVan.Mobile.App.Services.Pelvelix.AltaDesafio;
using TalsaVan.Mobile.App.Utils.Exceptions;
using Newtonsoft.Json;
using System.Net;

namespace TalsaVan.Mobile.App.Services.Pelvelix.Usuario
{
    public class UsuarioService : BaseService
    {
        public UsuarioService(IConnectivity connectivity, DispositivoService dispositivoService)
            : base(connectivity, dispositivoService)
        {
        }

        /// <summary>
        /// The 401 test runs before IsSuccessStatusCode, so an unauthorized reply surfaces as
        /// UnauthorizedAccessException rather than the generic Exception. This branch only sees a
        /// 401 when no session is active; with a session, PostAsync throws SesionVencidaException
        /// first.
        /// </summary>
        public async Task<RespuestaExisteUsuarioDto> ExisteUsuario(PedidoExisteUsuarioDto pedido)
        {
            try
            {
                var url = $"{Constantes.UrlServicioTalsaVan}/usuario/validarusuario";
                var response = await PostAsync(url, pedido);
                if (response.StatusCode.Equals(HttpStatusCode.Unauthorized))
                {
                    throw new UnauthorizedAccessException("El usuario no está autorizado.");
                }
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception("Ocurrió un problema al validar al usuario.");
                }
                var contenido = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<RespuestaExisteUsuarioDto>(contenido);
            }
            catch (VersionObsoletaException)
            {
                // Navigation is awaited first. throw; then rethrows the same exception with its
                // original stack, so the caller still sees the failure.
                await Navegacion.IrAVersionObsoleta();
                throw;
            }
        }

        /// <summary>
        /// Same 401 and VersionObsoletaException handling as ExisteUsuario, applied to the login
        /// request.
        /// </summary>
        public async Task<RespuestaInicioSesionDto> IniciarSesion(PedidoInicioSesionDto pedido)
        {
            try
            {
                var url = $"{Constantes.UrlServicioTalsaVan}/usuario/iniciarsesion";
                var response = await PostAsync(url, pedido);
                if (response.StatusCode.Equals(HttpStatusCode.Unauthorized))
                {
                    throw new UnauthorizedAccessException("El usuario no está autorizado.");
                }
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception("Ocurrió un problema al iniciar sesión.");
                }
                var contenido = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<RespuestaInicioSesionDto>(contenido);
            }
            catch (VersionObsoletaException)
            {
                await Navegacion.IrAVersionObsoleta();
                throw;
            }
        }

        /// <summary>
        /// There is no 401 branch here. Without a session an unauthorized reply becomes the generic
        /// Exception; with one, PostAsync throws SesionVencidaException.
        /// </summary>
        public async Task<RespuestaIniciarUsuarioDto> Iniciar(PedidoIniciarUsuarioDto pedido)
        {
            try
            {
                var url = $"{Constantes.UrlServicioTalsaVan}/usuario/iniciar";
                var response = await PostAsync(url, pedido);
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception("Ocurrió un problema al iniciar el usuario en la aplicación.");
                }
                var contenido = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<RespuestaIniciarUsuarioDto>(contenido);
            }
            catch (VersionObsoletaException)
            {
                await Navegacion.IrAVersionObsoleta();
                throw;
            }
        }

        /// <summary>
        /// A successful body is returned as is, leaving CredencialesInvalidas and Invitado for the
        /// caller to act on.
        /// </summary>
        public async Task<RespuestaCrearUsuarioDto> CrearUsuario(PedidoCrearUsuarioDto pedido)
        {
            var url = $"{Constantes.UrlServicioTalsaVan}/usuario/crear";
            var response = await PostAsync(url, pedido);
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception("Ocurrió un problema al crear el usuario.");
            }
            var contenido = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<RespuestaCrearUsuarioDto>(contenido);
        }

        /// <summary>
        /// The returned IdConsultaVid, when present, shares its name with the field
        /// PedidoValidarNuevoEmailTokenDto sends to ValidarNuevoEmailToken.
        /// </summary>
        public async Task<RespuestaValidarNuevoEmailDto> ValidarNuevoEmail(PedidoValidarNuevoEmailDto pedido)
        {
            var url = $"{Constantes.UrlServicioTalsaVan}/usuario/validarnuevoemail";
            var response = await PostAsync(url, pedido);
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception("Ocurrió un problema al validar el email.");
            }
            var contenido = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<RespuestaValidarNuevoEmailDto>(contenido);
        }

        /// <summary>
        /// The nullable Token in the reply is returned, not written to App.Sesion here.
        /// </summary>
        public async Task<RespuestaValidarNuevoEmailTokenDto> ValidarNuevoEmailToken(PedidoValidarNuevoEmailTokenDto pedido)
        {
            var url = $"{Constantes.UrlServicioTalsaVan}/usuario/validarnuevoemailtoken";
            var response = await PostAsync(url, pedido);
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception("Ocurrió un problema al validar el token.");
            }
            var contenido = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<RespuestaValidarNuevoEmailTokenDto>(contenido);
        }

        /// <summary>
        /// Only the status is checked and the body is never read. App.Sesion is not cleared by this
        /// method.
        /// </summary>
        public async Task CerrarSesion(PedidoCerrarSesionDto pedido)
        {
            var url = $"{Constantes.UrlServicioTalsaVan}/usuario/cerrarsesion";
            var response = await PostAsync(url, pedido);
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception("Ocurrió un problema al cerrar la sesión de un usuario.");
            }
        }

        /// <summary>
        /// Posts under perfil rather than usuario. The TokenUR in the reply goes back to the
        /// caller, not into App.Sesion. Header-based token rotation in PostAsync still applies
        /// while a session is active.
        /// </summary>
        public async Task<RespuestaCambiarClaveDto> GuardarClave(PedidoCambiarClaveDto pedido)
        {
            var url = $"{Constantes.UrlServicioTalsaVan}/perfil/cambiarclave";
            var response = await PostAsync(url, pedido);
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception("Ocurrió un problema al cambiar la clave.");
            }
            var contenido = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<RespuestaCambiarClaveDto>(contenido);
        }

        /// <summary>
        /// Status-only, like CerrarSesion; success returns nothing further.
        /// </summary>
        public async Task EliminarCuenta(PedidoEliminarCuentaDto pedido)
        {
            var url = $"{Constantes.UrlServicioTalsaVan}/usuario/eliminar";
            var response = await PostAsync(url, pedido);
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception("Ocurrió un problema al eliminar la cuenta del usuario.");
            }
        }

        /// <summary>
        /// The reply holds IdConsultaVid, the same field PedidoValidacionVidDto sends to
        /// ValidarTokenVid.
        /// </summary>
        public async Task<RespuestaConsultaVidDto> GenerarTokenVid(PedidoConsultaVidDto pedido)
        {
            var url = $"{Constantes.UrlServicioTalsaVan}/usuario/generartokenvid";
            var response = await PostAsync(url, pedido);
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception("Ocurrió un problema al recuperar la clave.");
            }
            var contenido = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<RespuestaConsultaVidDto>(contenido);
        }

        /// <summary>
        /// The verdict is read from EsTokenValido in the deserialized reply.
        /// </summary>
        public async Task<RespuestaValidacionVidDto> ValidarTokenVid(PedidoValidacionVidDto pedido)
        {
            var url = $"{Constantes.UrlServicioTalsaVan}/usuario/validartokenvid";
            var response = await PostAsync(url, pedido);
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception("Ocurrió un problema al recuperar la clave.");
            }
            var contenido = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<RespuestaValidacionVidDto>(contenido);
        }

        /// <summary>
        /// The reply separates ActualizoClave from EsClaveNuevaValida, so a caller checks both.
        /// </summary>
        public async Task<RespuestaActualizarClaveDto> ActualizarClave(PedidoActualizarClaveDto pedido)
        {
            var url = $"{Constantes.UrlServicioTalsaVan}/usuario/actualizarclave";
            var response = await PostAsync(url, pedido);
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception("Ocurrió un problema al recuperar la clave.");
            }
            var contenido = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<RespuestaActualizarClaveDto>(contenido);
        }

        /// <summary>
        /// Deserializes the body straight into RespuestaGenerarCuestionarioDto from the AltaDesafio
        /// namespace.
        /// </summary>
        public async Task<RespuestaGenerarCuestionarioDto> GenerarCuestionarioVid(PedidoGenerarCuestionarioDto pedido)
        {
            var url = $"{Constantes.UrlServicioTalsaVan}/usuario/generarcuestionario";
            var response = await PostAsync(url, pedido);
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception("Ocurrió un problema al generar cuestionario.");
            }
            var contenido = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<RespuestaGenerarCuestionarioDto>(contenido);
        }

        /// <summary>
        /// Sends the RespuestaDto list with its IdConsultaVid; the verdict comes back as
        /// EsCuestionarioValido.
        /// </summary>
        public async Task<RespuestaValidarCuestionarioDto> ValidarCuestionarioVid(PedidoValidarCuestionarioDto pedido)
        {
            var url = $"{Constantes.UrlServicioTalsaVan}/usuario/validarcuestionario";
            var response = await PostAsync(url, pedido);
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception("Ocurrió un problema al validar cuestionario.");
            }
            var contenido = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<RespuestaValidarCuestionarioDto>(contenido);
        }

        public async Task<RespuestaRegistrarCelularDto> RegistrarCelular(PedidoRegistrarCelularDto pedido)
        {
            var url = $"{Constantes.UrlServicioTalsaVan}/usuario/guardarcelular";
            var response = await PostAsync(url, pedido);
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception("Ocurrió un problema al recuperar la clave.");
            }
            var contenido = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<RespuestaRegistrarCelularDto>(contenido);
        }
    }
}
