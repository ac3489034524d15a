/*
 * Static helpers for account sign-up, password recovery and loading the session. Several methods
 * build a request DTO from an Alta or recovery data and pass it to a service the caller supplies.
 * Others copy service responses into the shared App.Sesion object, so later screens read those
 * values from there. CrearUsuario chains two service calls in a fixed order, creating the user and
 * then starting it on this device, and writes session fields after each one. CalcularProgreso and
 * CargarProvincias only build data for the UI and call no service.
 */
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Models.Cuenta;
using TalsaVan.Mobile.App.Models.Shared;
using TalsaVan.Mobile.App.Services.Dispositivo;
using TalsaVan.Mobile.App.Services.Pelvelix.AltaDesafio;
using TalsaVan.Mobile.App.Services.Pelvelix.MiCuenta;
using TalsaVan.Mobile.App.Services.Pelvelix.Usuario;

namespace TalsaVan.Mobile.App.Utils.Helpers;

public static class CuentaHelper
{
    /// <summary>
    /// Función genérica que acepta parámetros string y los une en un solo string sin nada intermedio.
    /// </summary>
    public static string ArmarCodigo(params string[] digitos)
    {
        // String.Join treats a null element as an empty string, so ("4", null, "2") gives "42",
        // and an empty argument list gives an empty string.
        return String.Join(String.Empty, digitos);
    }

    /// <summary>
    /// Sends the identification id, area code and number from the Alta to AltaCelular and returns
    /// its response unchanged; any exception from the service reaches the caller.
    /// </summary>
    public static async Task<RespuestaAltaCelularDto> EnviarSMS(Alta alta, AltaDesafioService desafioService)
    {
        var datos = new PedidoAltaCelularDto
        {
            IdIdentificacion = alta.IdIdentificacion,
            CodArea = alta.CelularArea,
            Numero = alta.CelularNumero,
        };

        return await desafioService.AltaCelular(datos);
    }

    /// <summary>
    /// Calcula el progreso de los pasos a medida que el usuario avanza en el proceso de alta de cuenta.
    /// </summary>
    /// <param name="alta"></param>
    public static AltaProgreso CalcularProgreso(Alta alta)
    {
        // Starts from a default AltaProgreso, so an Estado that no case below matches returns it
        // with no colors, title or visible section set.
        var progreso = new AltaProgreso();
        switch (alta.Estado)
        {
            // Celular, Cuestionario and Dni all produce the same result: the first two steps
            // green, the third yellow as the current one, a plain "Paso 3" title and the third
            // step's content shown.
            case EstadoAlta.Celular:
                /* pasos anteriores en verde para que se mantengan si el usuario va para atrás */
                progreso.ColorPrimerPaso = App.GetColor("ColorVerde");
                progreso.ColorSegundoPaso = App.GetColor("ColorVerde");
                /* paso actual */
                progreso.ColorTercerPaso = App.GetColor("ColorAmarillo");
                progreso.Titulo = "Paso 3";
                progreso.TituloFuente = FontAttributes.None;
                progreso.MostrarContenidoTercerPaso = true;
                break;
            case EstadoAlta.Cuestionario:
                /* pasos anteriores en verde, ya que si el estado es cuestionario es porque pasaron por los 2 baseline y verificación de celular */
                progreso.ColorPrimerPaso = App.GetColor("ColorVerde");
                progreso.ColorSegundoPaso = App.GetColor("ColorVerde");
                /* paso actual */
                progreso.ColorTercerPaso = App.GetColor("ColorAmarillo");
                progreso.Titulo = "Paso 3";
                progreso.TituloFuente = FontAttributes.None;
                progreso.MostrarContenidoTercerPaso = true;
                break;
            case EstadoAlta.Dni:
                /* está en verde porque debe de haber pasado por las etapas anteriores */
                progreso.ColorPrimerPaso = App.GetColor("ColorVerde");
                progreso.ColorSegundoPaso = App.GetColor("ColorVerde");
                /* paso actual */
                progreso.ColorTercerPaso = App.GetColor("ColorAmarillo");
                progreso.Titulo = "Paso 3";
                progreso.TituloFuente = FontAttributes.None;
                progreso.MostrarContenidoTercerPaso = true;
                break;
            // Only the finished state colors all three steps green, uses a bold title and shows
            // the final content instead of the third step's content.
            case EstadoAlta.Finalizado:
                /* pasos anteriores en verde */
                progreso.ColorPrimerPaso = App.GetColor("ColorVerde");
                progreso.ColorSegundoPaso = App.GetColor("ColorVerde");
                /* paso actual */
                progreso.ColorTercerPaso = App.GetColor("ColorVerde");
                progreso.Titulo = "¡Excelente!";
                progreso.TituloFuente = FontAttributes.Bold;
                progreso.MostrarContenidoFinal = true;
                break;
        }

        return progreso;
    }

    /// <summary>
    /// The request is first filled from the Alta with Escaneado false. If a non-blank scan string
    /// is given, the scanned fields replace the typed ones, so scan data wins over what the user
    /// entered. CelularValidado always comes from the Alta, and a whitespace-only scan counts as no
    /// scan.
    /// </summary>
    public static PedidoAltaValidarDniDto ArmarPedidoValidacionDni(Alta alta, string scanDatos = "")
    {
        var pedidoValidacion = new PedidoAltaValidarDniDto
        {
            IdIdentificacion = alta.IdIdentificacion,
            Documento = alta.Documento,
            Nombre = alta.Nombre,
            Apellido = alta.Apellido,
            NroTramite = alta.NroTramiteDni,
            Escaneado = false,
            CelularValidado = alta.CelularValidado
        };

        /* se carga el escaneo si lo hubiera */
        if (!string.IsNullOrWhiteSpace(scanDatos))
        {
            pedidoValidacion.Escaneado = true;
            // Fields are separated by '@'; a string with too few fields makes the index lookups
            // below throw IndexOutOfRangeException.
            var datosSeparados = scanDatos.Split('@');
            // A leading '@' makes Split return an empty first element, which moves every field one
            // place later. For "@12345678@..." the document is element 1, not 0. Only this branch
            // trims the document.
            if (scanDatos.StartsWith("@")) /* DNI NUEVO */
            {
                pedidoValidacion.Documento = datosSeparados[1].Trim();
                pedidoValidacion.Nombre = datosSeparados[5];
                pedidoValidacion.Apellido = datosSeparados[4];
                // Sex is uppercased in both layouts, while dates and the tramite number are copied
                // as raw text without parsing.
                pedidoValidacion.Sexo = datosSeparados[8].ToUpper();
                pedidoValidacion.FechaNacimiento = datosSeparados[7];
                pedidoValidacion.NroTramite = datosSeparados[10];
                pedidoValidacion.FechaEmision = datosSeparados[9];
                pedidoValidacion.Ejemplar = datosSeparados[2];
            }
            else
            {
                // Without a leading '@' the order differs: tramite number at index 0, then
                // surname, name, sex, and the document at index 4.
                pedidoValidacion.Documento = datosSeparados[4];
                pedidoValidacion.Nombre = datosSeparados[2];
                pedidoValidacion.Apellido = datosSeparados[1];
                pedidoValidacion.Sexo = datosSeparados[3].ToUpper();
                pedidoValidacion.FechaNacimiento = datosSeparados[6];
                pedidoValidacion.NroTramite = datosSeparados[0];
                pedidoValidacion.FechaEmision = datosSeparados[7];
                pedidoValidacion.Ejemplar = datosSeparados[5];
            }
        }

        return pedidoValidacion;
    }

    public static async Task CrearUsuario(Alta alta, UsuarioService usuarioService, DispositivoService dispositivoService)
    {
        // The notification token is sent both when the user is created and when it is started.
        var pedidoCrear = new PedidoCrearUsuarioDto
        {
            IdIdentificacion = alta.IdIdentificacion,
            Clave = alta.Clave,
            TokenNotificacion = dispositivoService.TokenNotificacion,
        };
        var respuestaCrear = await usuarioService.CrearUsuario(pedidoCrear);
        // TokenUR is stored before Iniciar is called. Documento is set here from the creation
        // response and then overwritten by the Iniciar response below.
        App.Sesion.TokenUR = respuestaCrear.Token;
        App.Sesion.Documento = respuestaCrear.Usuario;

        var pedidoIniciar = new PedidoIniciarUsuarioDto
        {
            Uuid = dispositivoService.Uuid,
            TokenNotificacion = dispositivoService.TokenNotificacion
        };
        // Exceptions from either call reach the caller. If creation fails, Iniciar is never called
        // and the session keeps its earlier values.
        var respuestaIniciar = await usuarioService.Iniciar(pedidoIniciar);
        App.Sesion.Documento = respuestaIniciar.Documento;
        App.Sesion.Nombre = respuestaIniciar.Nombre;
        App.Sesion.Apellido = respuestaIniciar.Apellido;
        App.Sesion.Dni = respuestaIniciar.Dni;
        App.Sesion.Email = respuestaIniciar.Email;
        App.Sesion.Area = respuestaIniciar.Area;
        App.Sesion.Celular = respuestaIniciar.Celular;

        /* se hace un delay de 2,5 segundos para que el usuario vea en qué paso está finalizando */
        await Task.Delay(2500);
    }

    /// <summary>
    /// Genera el VID que se utiliza en la recuperación de la cuenta.
    /// </summary>
    public static async Task<RespuestaConsultaVidDto> GenerarConsultaVidParaRecuperarClave(RecuperarClaveDatosDto datos, UsuarioService usuarioService)
    {
        // Every failure inside the try, including the not-sent case thrown below and any service
        // exception, is replaced by a generic message chosen by the method. The original error
        // text is not passed on.
        try
        {
            var pedido = new PedidoConsultaVidDto
            {
                IdUsuario = datos.IdUsuario,
                OrigenLogin = true,
            };

            // Only the Celular method sends area and number; any other method sends just the
            // email.
            if (datos.Metodo == RecuperoClaveMetodo.Celular)
            {
                pedido.CodArea = datos.Area;
                pedido.Numero = datos.Numero;
            }
            else
            {
                pedido.Email = datos.Email;
            }

            var respuesta = await usuarioService.GenerarTokenVid(pedido);
            // A response with Enviado false is turned into an exception so it reaches the same
            // catch and gets the message meant for the user.
            if (!respuesta.Enviado)
            {
                throw new Exception("Ocurrió un error al generar la consulta.");
            }

            return respuesta;
        }
        catch (Exception)
        {
            // Email gets the email message; Celular or any other method gets the SMS message. Both
            // get a "try later" line appended.
            var msjError = datos.Metodo == RecuperoClaveMetodo.Email
                ? "No fue posible enviar el email."
                : "No fue posible enviar el SMS.";
            throw new Exception($"{msjError}\nPor favor, intentá más tarde.");
        }
    }

    /// <summary>
    /// Carga datos de Mi Cuenta en Sesion.
    /// </summary>
    /// <param name="respuesta"></param>
    public static void GuardarMiCuentaEnSesion(RespuestaDatosMiCuentaDto respuesta)
    {
        /* el sexo se guarda en Sesion */
        App.Sesion.Nombre = respuesta.Nombre;
        App.Sesion.Apellido = respuesta.Apellido;
        App.Sesion.Sexo = respuesta.Sexo;
        App.Sesion.FechaVencimientoDni = respuesta.FechaVencimientoDni;
        App.Sesion.Email = respuesta.Email;
        App.Sesion.Celular = respuesta.Celular;
        App.Sesion.Area = respuesta.Area;
        // respuesta.Domicilio must be non-null here. Otherwise these lines throw
        // NullReferenceException, and the assignments after them, including DebeCargarMiCuenta, do
        // not run.
        App.Sesion.Calle = respuesta.Domicilio.Calle;
        App.Sesion.Numero = respuesta.Domicilio.Numero;
        App.Sesion.Piso = respuesta.Domicilio.Piso;
        App.Sesion.Depto = respuesta.Domicilio.Depto;
        // The province id is stored as its string form, so 12439 becomes "12439".
        App.Sesion.IdProvincia = respuesta.Domicilio.IdProvincia.ToString();
        App.Sesion.Localidad = respuesta.Domicilio.Localidad;
        // Clearing DebeCargarMiCuenta marks the account data as loaded. It is reached only if
        // every assignment above succeeded.
        App.Sesion.DebeCargarMiCuenta = false;
    }

    public static IList<ProvinciaDto> CargarProvincias()
    {
        // A new list is built on every call, so a caller can change it without affecting others.
        // It is sorted by name, not by id, so "Buenos Aires" comes first and "Tucumán" last.
        return new List<ProvinciaDto>
        {
            new ProvinciaDto(){ IdProvincia = 12433, Descripcion = "Santiago del Estero" },
            new ProvinciaDto(){ IdProvincia = 12434, Descripcion = "Santa Cruz" },
            new ProvinciaDto(){ IdProvincia = 12435, Descripcion = "Salta" },
            new ProvinciaDto(){ IdProvincia = 12436, Descripcion = "La Rioja" },
            new ProvinciaDto(){ IdProvincia = 12437, Descripcion = "Capital Federal" },
            new ProvinciaDto(){ IdProvincia = 12438, Descripcion = "Catamarca" },
            new ProvinciaDto(){ IdProvincia = 12439, Descripcion = "Buenos Aires" },
            new ProvinciaDto(){ IdProvincia = 12440, Descripcion = "Chaco" },
            new ProvinciaDto(){ IdProvincia = 12441, Descripcion = "Córdoba" },
            new ProvinciaDto(){ IdProvincia = 12442, Descripcion = "Corrientes" },
            new ProvinciaDto(){ IdProvincia = 12443, Descripcion = "Entre Ríos" },
            new ProvinciaDto(){ IdProvincia = 12444, Descripcion = "Jujuy" },
            new ProvinciaDto(){ IdProvincia = 12445, Descripcion = "La Pampa" },
            new ProvinciaDto(){ IdProvincia = 12446, Descripcion = "Mendoza" },
            new ProvinciaDto(){ IdProvincia = 12447, Descripcion = "Neuquén" },
            new ProvinciaDto(){ IdProvincia = 12448, Descripcion = "Río Negro" },
            new ProvinciaDto(){ IdProvincia = 12449, Descripcion = "San Juan" },
            new ProvinciaDto(){ IdProvincia = 12450, Descripcion = "San Luis" },
            new ProvinciaDto(){ IdProvincia = 12451, Descripcion = "Santa Fe" },
            new ProvinciaDto(){ IdProvincia = 12452, Descripcion = "Tierra del Fuego" },
            new ProvinciaDto(){ IdProvincia = 12453, Descripcion = "Tucumán" },
            new ProvinciaDto(){ IdProvincia = 12454, Descripcion = "Chubut" },
            new ProvinciaDto(){ IdProvincia = 12455, Descripcion = "Formosa" },
            new ProvinciaDto(){ IdProvincia = 12456, Descripcion = "Misiones" }
        }.OrderBy(p => p.Descripcion).ToList();
    }
}
