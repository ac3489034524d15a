// Part of the Pelvelix stand-in (see Program.cs): perfil, my account, settings, session close and account deletion (issue 7).
using System.Text.RegularExpressions;

namespace Pelvelix;

public static class RutasPerfil
{
    public record PedidoCerrarSesion(string Uuid);
    public record PedidoCambiarClave(string ClaveActual, string ClaveNueva, bool EsCuentaProveedor);
    public record PedidoEliminarCuenta(int Motivo, string DetalleMotivo);
    public record PedidoGuardarAjustes(string Uuid, bool RecibeNotificaciones);
    public record PedidoMiCuentaNombre(string Nombre, string Apellido);
    public record DomicilioMiCuenta(string Calle, string Numero, string Piso, string Depto, int? IdProvincia, string Localidad);
    public record PedidoDatosMiCuenta(DateTime? FechaVencimientoDni, string Email, string Area, string Celular, DomicilioMiCuenta Domicilio);
    public record PedidoMiCuentaEmail(string Email);
    public record PedidoMiCuentaEmailToken(string IdConsultaVid, string Email, string TokenEmail);
    public record PedidoMiCuentaTelefono(string CodArea, string Numero);
    public record PedidoMiCuentaTelefonoToken(string IdConsultaVid, string CodArea, string Numero, string Token);

    public static void MapPerfil(WebApplication app, Estado estado)
    {
        // Every token of the user stops being current.
        app.MapPost("usuario/cerrarsesion", (PedidoCerrarSesion p, HttpContext ctx) =>
        {
            estado.CerrarSesiones(ctx.Usuario());
            return Results.Ok();
        }).ConSesion();

        // The app reads the checks in this order: current password, new password, saved. The session goes on with a new token.
        app.MapPost("perfil/cambiarclave", (PedidoCambiarClave p, HttpContext ctx) =>
        {
            var usuario = ctx.Usuario();
            var actualValida = usuario.Clave == p.ClaveActual;
            var nuevaValida = Estado.ClaveValida(p.ClaveNueva) && p.ClaveNueva != p.ClaveActual;
            if (!actualValida || !nuevaValida)
            {
                return new { ActualizoClave = false, EsClaveActualValida = actualValida, EsClaveNuevaValida = nuevaValida, TokenUR = (string)null };
            }
            usuario.Clave = p.ClaveNueva;
            return new { ActualizoClave = true, EsClaveActualValida = true, EsClaveNuevaValida = true, TokenUR = estado.EmitirToken(usuario) };
        }).ConSesion();

        // Motivo 1 is "Otro", which needs its detail; 2 and 3 are the listed reasons. The user is removed, so its tokens die with it.
        app.MapPost("usuario/eliminar", (PedidoEliminarCuenta p, HttpContext ctx) =>
        {
            if (p.Motivo is < 1 or > 3 || (p.Motivo == 1 && string.IsNullOrWhiteSpace(p.DetalleMotivo)))
            {
                return Results.BadRequest();
            }
            estado.Usuarios.Remove(ctx.Usuario());
            return Results.Ok();
        }).ConSesion();

        app.MapGet("ajustes/obtener", (HttpContext ctx) => new { ctx.Usuario().RecibeNotificaciones }).ConSesion();

        app.MapPost("ajustes/guardar", (PedidoGuardarAjustes p, HttpContext ctx) =>
        {
            ctx.Usuario().RecibeNotificaciones = p.RecibeNotificaciones;
            return Results.Ok();
        }).ConSesion();

        // The account as Mi cuenta shows it. The expiry and the address are the registry person's until the user saves its own;
        // the app reads Domicilio without a null check, so an account with no address gets an empty one.
        app.MapGet("micuenta", (HttpContext ctx) =>
        {
            var usuario = ctx.Usuario();
            var persona = estado.PersonaDe(usuario);
            var domicilio = usuario.Domicilio ?? persona?.Domicilios.FirstOrDefault() ?? new Domicilio();
            return new
            {
                usuario.Nombre,
                usuario.Apellido,
                persona?.Sexo,
                FechaVencimientoDni = usuario.FechaVencimientoDni ?? persona?.FechaVencimientoDni,
                usuario.Email,
                Area = usuario.CodArea,
                Celular = usuario.Numero,
                Domicilio = new
                {
                    domicilio.Calle,
                    domicilio.Numero,
                    domicilio.Piso,
                    domicilio.Depto,
                    IdProvincia = domicilio.IdProvincia == 0 ? (int?)null : domicilio.IdProvincia,
                    domicilio.Localidad,
                },
            };
        }).ConSesion();

        // Letters only, as the app's own rule for names; a refused name is Valido = false.
        app.MapPost("micuenta/razonsocial", (PedidoMiCuentaNombre p, HttpContext ctx) =>
        {
            if (!SoloLetras(p.Nombre) || !SoloLetras(p.Apellido))
            {
                return new { Valido = false };
            }
            var usuario = ctx.Usuario();
            usuario.Nombre = p.Nombre.Trim();
            usuario.Apellido = p.Apellido.Trim();
            return new { Valido = true };
        }).ConSesion();

        // The whole record comes back, with what did not change copied from the app's session: the expiry and the address
        // are saved as sent (Mi cuenta's edits and the complaint's address). The e-mail and the mobile change only through
        // their codes (micuenta/email…, micuenta/celular…), so here they are not taken.
        app.MapPost("micuenta/guardardatos", (PedidoDatosMiCuenta p, HttpContext ctx) =>
        {
            var usuario = ctx.Usuario();
            usuario.FechaVencimientoDni = p.FechaVencimientoDni is { } fecha ? DateOnly.FromDateTime(fecha) : null;
            if (p.Domicilio != null)
            {
                usuario.Domicilio = new Domicilio
                {
                    Calle = p.Domicilio.Calle,
                    Numero = p.Domicilio.Numero,
                    Piso = p.Domicilio.Piso,
                    Depto = p.Domicilio.Depto,
                    IdProvincia = p.Domicilio.IdProvincia ?? 0,
                    Localidad = p.Domicilio.Localidad,
                };
            }
            return new { TokenUR = ctx.Response.Headers["X-Requested"].ToString() };
        }).ConSesion();

        // A 3-digit code to the new address (the app's code page has three boxes). An address the service does not allow,
        // or another user's, is not sent.
        app.MapPost("micuenta/email", (PedidoMiCuentaEmail p, HttpContext ctx) =>
        {
            var usuario = ctx.Usuario();
            var permitido = estado.EmailPermitido(p.Email);
            var otro = estado.UsuarioConEmail(p.Email);
            var existe = otro != null && otro != usuario;
            if (!permitido || existe)
            {
                return new { Enviado = false, EmailPrefijo = "", Existe = existe, IdConsultaVid = (string)null, EmailPermitido = permitido };
            }
            var consulta = estado.NuevaConsulta(usuario, "EMAIL");
            consulta.Email = p.Email.Trim();
            consulta.Codigo = Estado.NuevoCodigo(3);
            estado.Buzon.EnviarCodigo("EMAIL", consulta.Email, consulta.Codigo);
            return new { Enviado = true, EmailPrefijo = "", Existe = false, IdConsultaVid = consulta.Id, EmailPermitido = true };
        }).ConSesion();

        // The right code for this user's query and address makes it the account's e-mail; the app takes the new token.
        app.MapPost("micuenta/emailtoken", (PedidoMiCuentaEmailToken p, HttpContext ctx) =>
        {
            var usuario = ctx.Usuario();
            var consulta = estado.Consultas.GetValueOrDefault(p.IdConsultaVid ?? "");
            var valido = consulta != null && consulta.IdUsuario == usuario.IdUsuario && consulta.Canal == "EMAIL" && !consulta.Validada
                && consulta.Codigo == p.TokenEmail?.Trim()
                && string.Equals(consulta.Email, p.Email?.Trim(), StringComparison.OrdinalIgnoreCase);
            if (!valido)
            {
                return new { Valido = false, TokenUR = (string)null };
            }
            consulta.Validada = true;
            usuario.Email = consulta.Email;
            return new { Valido = true, TokenUR = estado.EmitirToken(usuario) };
        }).ConSesion();

        // A 3-digit SMS code to the new number, unless another user has validated it.
        app.MapPost("micuenta/celular", (PedidoMiCuentaTelefono p, HttpContext ctx) =>
        {
            var usuario = ctx.Usuario();
            var otro = estado.UsuarioConCelular(p.CodArea, p.Numero);
            if (otro != null && otro != usuario)
            {
                return new { IdConsultaVid = (string)null, Enviado = false, SmsPrefijo = "" };
            }
            var consulta = estado.NuevaConsulta(usuario, "SMS");
            consulta.CodArea = p.CodArea?.Trim();
            consulta.Numero = p.Numero?.Trim();
            consulta.Codigo = Estado.NuevoCodigo(3);
            estado.Buzon.EnviarCodigo("SMS", $"{consulta.CodArea} {consulta.Numero}", consulta.Codigo);
            return new { IdConsultaVid = consulta.Id, Enviado = true, SmsPrefijo = "" };
        }).ConSesion();

        // The right code for this user's query and number makes it the account's mobile, validated.
        app.MapPost("micuenta/celulartoken", (PedidoMiCuentaTelefonoToken p, HttpContext ctx) =>
        {
            var usuario = ctx.Usuario();
            var consulta = estado.Consultas.GetValueOrDefault(p.IdConsultaVid ?? "");
            var valido = consulta != null && consulta.IdUsuario == usuario.IdUsuario && consulta.Canal == "SMS" && !consulta.Validada
                && consulta.Codigo == p.Token?.Trim() && consulta.CodArea == p.CodArea?.Trim() && consulta.Numero == p.Numero?.Trim();
            if (!valido)
            {
                return new { Valido = false };
            }
            consulta.Validada = true;
            usuario.CodArea = consulta.CodArea;
            usuario.Numero = consulta.Numero;
            usuario.CelularValidado = true;
            return new { Valido = true };
        }).ConSesion();
    }

    /// <summary>The app's rule for names (Normalizaciones.regexSoloLetras).</summary>
    private static bool SoloLetras(string texto) =>
        !string.IsNullOrWhiteSpace(texto) && Regex.IsMatch(texto, @"^[a-záéíóúñ'`´\s]+$", RegexOptions.IgnoreCase);
}
