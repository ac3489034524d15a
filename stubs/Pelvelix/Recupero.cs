// Part of the Pelvelix stand-in (see Program.cs): password recovery (UsuarioService.GenerarTokenVid, ValidarTokenVid,
// ActualizarClave, GenerarCuestionarioVid, ValidarCuestionarioVid, RegistrarCelular). Each code or question is a
// ConsultaVid of the user.
namespace Pelvelix;

public static class RutasRecupero
{
    public record PedidoConsultaVid(int IdUsuario, string Email, string CodArea, string Numero, bool OrigenLogin);
    public record PedidoValidacionVid(string IdConsultaVid, string TokenEmail, string TokenCelular);
    public record PedidoActualizarClave(int IdUsuario, string ClaveNueva);
    public record PedidoGenerarCuestionario(int IdUsuario);
    public record PedidoValidarCuestionario(string IdConsultaVid, List<RutasAlta.RespuestaCuestionario> Respuestas);
    public record PedidoRegistrarCelular(int IdUsuario, string Area, string Numero, bool CelularValidado);

    public static void MapRecupero(WebApplication app, Estado estado)
    {
        // A 5-digit code to the user's own, allowed e-mail; or by SMS to the user's validated number, or, when the
        // user has none validated, to a number no other user has validated.
        app.MapPost("usuario/generartokenvid", (PedidoConsultaVid p) =>
        {
            var usuario = estado.UsuarioPorId(p.IdUsuario);
            ConsultaVid consulta = null;
            if (usuario != null && !string.IsNullOrWhiteSpace(p.Email))
            {
                if (string.Equals(p.Email.Trim(), usuario.Email, StringComparison.OrdinalIgnoreCase) && estado.EmailPermitido(usuario.Email))
                {
                    consulta = estado.NuevaConsulta(usuario, "EMAIL");
                    consulta.Email = usuario.Email;
                    consulta.Codigo = Estado.NuevoCodigo(5);
                    estado.Buzon.EnviarCodigo("EMAIL", consulta.Email, consulta.Codigo);
                }
            }
            else if (usuario != null && !string.IsNullOrWhiteSpace(p.CodArea) && !string.IsNullOrWhiteSpace(p.Numero))
            {
                var (area, numero) = (p.CodArea.Trim(), p.Numero.Trim());
                var propio = usuario.CodArea == area && usuario.Numero == numero;
                if (usuario.CelularValidado ? propio : estado.UsuarioConCelular(area, numero) == null)
                {
                    consulta = estado.NuevaConsulta(usuario, "SMS");
                    (consulta.CodArea, consulta.Numero) = (area, numero);
                    consulta.Codigo = Estado.NuevoCodigo(5);
                    estado.Buzon.EnviarCodigo("SMS", $"{area} {numero}", consulta.Codigo);
                }
            }
            return new { Enviado = consulta != null, IdConsultaVid = consulta?.Id };
        });

        // The code of the consulta's channel; the right one lets the new password through.
        app.MapPost("usuario/validartokenvid", (PedidoValidacionVid p) =>
        {
            var consulta = estado.Consultas.GetValueOrDefault(p.IdConsultaVid ?? "");
            var codigo = consulta?.Canal == "EMAIL" ? p.TokenEmail : p.TokenCelular;
            var valido = consulta != null && consulta.Codigo != null && !consulta.Validada && consulta.Codigo == codigo;
            if (valido)
            {
                consulta.Validada = true;
                estado.UsuarioPorId(consulta.IdUsuario).RecuperoHabilitado = true;
            }
            return new { EsTokenValido = valido };
        });

        // The app's password rule, and not the current password. Only after a verified code.
        app.MapPost("usuario/actualizarclave", (PedidoActualizarClave p) =>
        {
            if (estado.UsuarioPorId(p.IdUsuario) is not { } usuario)
            {
                return Results.BadRequest();
            }
            var valida = Estado.ClaveValida(p.ClaveNueva) && p.ClaveNueva != usuario.Clave;
            var actualizo = valida && usuario.RecuperoHabilitado;
            if (actualizo)
            {
                usuario.Clave = p.ClaveNueva;
                usuario.RecuperoHabilitado = false;
            }
            return Results.Ok(new { ActualizoClave = actualizo, EsClaveNuevaValida = valida });
        });

        // One question from the registry person behind the user.
        app.MapPost("usuario/generarcuestionario", (PedidoGenerarCuestionario p) =>
        {
            var usuario = estado.UsuarioPorId(p.IdUsuario);
            var persona = usuario == null ? null : estado.PersonaDe(usuario);
            if (persona == null)
            {
                return new { IdConsultaVid = (string)null, Pregunta = (object)null, TimeOutPregunta = 0, TodoOk = false };
            }
            var consulta = estado.NuevaConsulta(usuario, "CUESTIONARIO");
            consulta.Pregunta = Preguntas.Armar(persona, estado, 1)[0];
            return new { IdConsultaVid = consulta.Id, Pregunta = consulta.Pregunta.Publica(), TimeOutPregunta = estado.SegundosPorPregunta, TodoOk = true };
        });

        // One answer per question.
        app.MapPost("usuario/validarcuestionario", (PedidoValidarCuestionario p) =>
        {
            var consulta = estado.Consultas.GetValueOrDefault(p.IdConsultaVid ?? "");
            var pregunta = consulta?.Pregunta;
            var valido = pregunta != null && (p.Respuestas ?? []).Any(r => r.IdPregunta == pregunta.Numero && r.IdOpcion == pregunta.IdCorrecta);
            if (consulta != null)
            {
                consulta.Pregunta = null;
                consulta.Validada = valido;
            }
            return new { EsCuestionarioValido = valido };
        });

        // Registers a number whose SMS code this user has just verified, if no other user has validated it.
        app.MapPost("usuario/guardarcelular", (PedidoRegistrarCelular p) =>
        {
            var usuario = estado.UsuarioPorId(p.IdUsuario);
            var (area, numero) = (p.Area?.Trim(), p.Numero?.Trim());
            var verificado = estado.Consultas.Values.Any(c =>
                c.IdUsuario == p.IdUsuario && c.Canal == "SMS" && c.Validada && c.CodArea == area && c.Numero == numero);
            var otro = estado.UsuarioConCelular(area, numero);
            var ok = usuario != null && verificado && (otro == null || otro == usuario);
            if (ok)
            {
                (usuario.CodArea, usuario.Numero, usuario.CelularValidado) = (area, numero, true);
            }
            return new { TodoOk = ok };
        });
    }
}
