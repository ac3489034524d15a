// Part of the Pelvelix stand-in (see Program.cs): login (UsuarioService.ExisteUsuario, IniciarSesion, Iniciar) and the
// fix of an e-mail that the service does not allow (ValidarNuevoEmail, ValidarNuevoEmailToken).
namespace Pelvelix;

public static class RutasUsuario
{
    public record PedidoExisteUsuario(string Documento, string DispositivoUUID);
    public record PedidoInicioSesion(string Usuario, string Clave);
    public record PedidoIniciarUsuario(string Uuid, string TokenNotificacion);
    public record PedidoValidarNuevoEmail(string Documento, string Nombre, string Apellido, string Email, bool TokenCorto);
    public record PedidoValidarNuevoEmailToken(string IdConsultaVid, string TokenEmail, string Documento, string Email, bool TokenCorto);

    public static void MapUsuario(WebApplication app, Estado estado)
    {
        // The accounts of a document. With none, DatosUsuarios is null (the app tests it for null).
        app.MapPost("usuario/validarusuario", (PedidoExisteUsuario p) =>
        {
            var cuentas = estado.CuentasDelDocumento(p.Documento);
            return new
            {
                Existe = cuentas.Count > 0,
                DatosUsuarios = cuentas.Count > 0 ? cuentas.Select(u => DatosUsuario(u, estado)).ToList() : null,
                Bloqueado = estado.Bloqueados.Contains(Estado.Dni(p.Documento)),
                DispositivoValido = estado.DispositivoValido(p.DispositivoUUID, p.Documento),
            };
        });

        // A wrong password is a 401. An e-mail the service does not allow gets no token: it must be changed first.
        app.MapPost("usuario/iniciarsesion", (PedidoInicioSesion p, HttpContext ctx) =>
        {
            var usuario = estado.CuentaPorDocumento(p.Usuario);
            if (usuario == null || usuario.Clave != p.Clave)
            {
                return Results.Unauthorized();
            }
            var permitido = estado.EmailPermitido(usuario.Email);
            if (permitido)
            {
                estado.RegistrarDispositivo(ctx.Uuid(), usuario.Dni);
            }
            return Results.Ok(new
            {
                Token = permitido ? estado.EmitirToken(usuario) : null,
                usuario.Nombre,
                usuario.Apellido,
                usuario.Email,
                DebeValidar = !usuario.CelularValidado,
                EmailPermitido = permitido,
            });
        });

        app.MapPost("usuario/iniciar", (PedidoIniciarUsuario p, HttpContext ctx) =>
        {
            var usuario = ctx.Usuario();
            usuario.TokenNotificacion = p.TokenNotificacion;
            estado.RegistrarDispositivo(p.Uuid, usuario.Dni);
            return new
            {
                usuario.Nombre,
                usuario.Apellido,
                usuario.Documento,
                usuario.Dni,
                usuario.Email,
                Celular = usuario.Numero,
                Area = usuario.CodArea,
                CantidadNotificacionesNoLeidas = usuario.Notificaciones.Count(n => !n.Leida),
                usuario.Creditos,
                usuario.CelularValidado,
            };
        }).ConSesion();

        // A code to the new address: 3 digits (TokenCorto, from login) or 5 (from password recovery).
        app.MapPost("usuario/validarnuevoemail", (PedidoValidarNuevoEmail p) =>
        {
            var usuario = estado.CuentaPorDocumento(p.Documento);
            if (usuario == null)
            {
                return Results.BadRequest();
            }
            var permitido = estado.EmailPermitido(p.Email);
            var otro = estado.UsuarioConEmail(p.Email);
            var existe = otro != null && otro != usuario;
            if (!permitido || existe)
            {
                return Results.Ok(new { EmailPermitido = permitido, ExisteEnTalsaVan = existe, IdConsultaVid = (string)null, Enviado = false });
            }
            var consulta = estado.NuevaConsulta(usuario, "EMAIL");
            consulta.Email = p.Email.Trim();
            consulta.Codigo = Estado.NuevoCodigo(p.TokenCorto ? 3 : 5);
            estado.Buzon.EnviarCodigo("EMAIL", consulta.Email, consulta.Codigo);
            return Results.Ok(new { EmailPermitido = true, ExisteEnTalsaVan = false, IdConsultaVid = consulta.Id, Enviado = true });
        });

        // The right code makes the new address the user's. From login it also logs in (Token); from recovery it
        // lets the new password through.
        app.MapPost("usuario/validarnuevoemailtoken", (PedidoValidarNuevoEmailToken p, HttpContext ctx) =>
        {
            var consulta = estado.Consultas.GetValueOrDefault(p.IdConsultaVid ?? "");
            var usuario = consulta == null ? null : estado.UsuarioPorId(consulta.IdUsuario);
            var valido = usuario != null && consulta.Canal == "EMAIL" && !consulta.Validada && consulta.Codigo == p.TokenEmail
                && string.Equals(consulta.Email, p.Email?.Trim(), StringComparison.OrdinalIgnoreCase)
                && Estado.Digitos(usuario.Documento) == Estado.Digitos(p.Documento);
            if (!valido)
            {
                return new { Valido = false, Token = (string)null };
            }
            consulta.Validada = true;
            usuario.Email = consulta.Email;
            if (!p.TokenCorto)
            {
                usuario.RecuperoHabilitado = true;
                return new { Valido = true, Token = (string)null };
            }
            estado.RegistrarDispositivo(ctx.Uuid(), usuario.Dni);
            return new { Valido = true, Token = estado.EmitirToken(usuario) };
        });
    }

    /// <summary>One account as the login pages get it (RespuestaDatosUsuariosDto).</summary>
    public static object DatosUsuario(Usuario u, Estado estado) => new
    {
        u.IdUsuario,
        u.Documento,
        u.Nombre,
        u.Apellido,
        u.RazonSocial,
        u.Email,
        u.CodArea,
        u.Numero,
        u.CelularValidado,
        EmailPermitido = estado.EmailPermitido(u.Email),
    };
}
