// Part of the Pelvelix stand-in (see Program.cs): sign-up (AltaDesafioService: vi/*) and the creation of the user
// (UsuarioService.CrearUsuario). Each sign-up is an Identificacion of a registry person; its challenges read that
// person's data.
namespace Pelvelix;

public static class RutasAlta
{
    public record PedidoAltaVI(string Documento, string Nombre, string Apellido, string Uuid);
    public record PedidoAltaEmail(int IdIdentificacion, string Email);
    public record PedidoAltaEmailToken(int IdIdentificacion, string TokenEmail);
    public record PedidoAltaCelular(int IdIdentificacion, string CodArea, string Numero);
    public record PedidoAltaCelularToken(int IdIdentificacion, string TokenSms);
    public record PedidoAltaValidarDni(int IdIdentificacion, string Documento, string Nombre, string Apellido, string Sexo,
        string FechaNacimiento, string NroTramite, string FechaEmision, string Ejemplar, bool Escaneado, bool CelularValidado);
    public record RespuestaCuestionario(int IdPregunta, int IdOpcion);
    public record PedidoAltaCuestionario(int IdIdentificacion, List<RespuestaCuestionario> Respuestas);
    public record PedidoCrearUsuario(int IdIdentificacion, string Clave, string TokenNotificacion);

    public static void MapAlta(WebApplication app, Estado estado)
    {
        // The document must be a registry person's, not blocked, and every name typed must be one of that person's.
        app.MapPost("vi/datospersonales", (PedidoAltaVI p) =>
        {
            var persona = estado.PersonaPorDocumento(p.Documento);
            var bloqueado = estado.Bloqueados.Contains(Estado.Dni(p.Documento));
            var valido = persona?.Categoria == "PERSONAS" && !bloqueado
                && NombresCoinciden(p.Nombre, persona.Nombre) && NombresCoinciden(p.Apellido, persona.Apellido);
            var identificacion = new Identificacion { Id = estado.Identificaciones.Keys.DefaultIfEmpty().Max() + 1, Documento = Estado.Digitos(p.Documento), Persona = persona };
            if (valido)
            {
                estado.Identificaciones[identificacion.Id] = identificacion;
            }
            return new
            {
                IdIdentificador = valido ? identificacion.Id : 0,
                ExisteEnTalsaVan = estado.CuentasDelDocumento(p.Documento).Count > 0,
                Bloqueado = bloqueado,
                Valido = valido,
                // An old DNI booklet has neither a procedure number nor a barcode.
                NroTramiteDniDisponible = valido && persona.NroTramite != null,
                EscaneoDniDisponible = valido && persona.NroTramite != null,
                CuestionarioDisponible = valido,
                DispositivoValido = estado.DispositivoValido(p.Uuid, p.Documento),
            };
        });

        // A 3-digit code by e-mail, unless the domain is not allowed or another user has the address.
        app.MapPost("vi/email", (PedidoAltaEmail p) =>
        {
            if (estado.Identificaciones.GetValueOrDefault(p.IdIdentificacion) is not { } identificacion)
            {
                return Results.BadRequest();
            }
            var permitido = estado.EmailPermitido(p.Email);
            var puedeUsar = estado.UsuarioConEmail(p.Email) == null;
            if (permitido && puedeUsar)
            {
                identificacion.Email = p.Email.Trim();
                identificacion.EmailValidado = false;
                identificacion.CodigoEmail = Estado.NuevoCodigo(3);
                estado.Buzon.EnviarCodigo("EMAIL", identificacion.Email, identificacion.CodigoEmail);
            }
            return Results.Ok(new { Enviado = permitido && puedeUsar, EmailPrefijo = "", PuedeUsarEmail = puedeUsar, EmailPermitido = permitido });
        });

        // After the right code: whether the person already has a user, is an existing customer (by document), or
        // wrote a corporate customer's address (by e-mail domain).
        app.MapPost("vi/emailtoken", (PedidoAltaEmailToken p) =>
        {
            if (estado.Identificaciones.GetValueOrDefault(p.IdIdentificacion) is not { } identificacion)
            {
                return Results.BadRequest();
            }
            if (identificacion.CodigoEmail == null || identificacion.CodigoEmail != p.TokenEmail)
            {
                return Results.Ok(new { Valido = false, ExisteEnUR = false, ExisteEnTalsaVan = false, EsCorporativo = false, CodCliente = 0, RazonSocial = (string)null });
            }
            identificacion.CodigoEmail = null;
            identificacion.EmailValidado = true;
            var dni = identificacion.Persona.Documento;
            identificacion.ClienteUR = estado.Clientes.FirstOrDefault(c => Estado.Dni(c.Documento) == dni);
            identificacion.Corporativo = estado.Clientes.FirstOrDefault(c =>
                c.DominioEmail != null && string.Equals(c.DominioEmail, Estado.Dominio(identificacion.Email), StringComparison.OrdinalIgnoreCase));
            var cliente = identificacion.Corporativo ?? identificacion.ClienteUR;
            return Results.Ok(new
            {
                Valido = true,
                ExisteEnUR = identificacion.ClienteUR != null,
                ExisteEnTalsaVan = estado.CuentasDelDocumento(dni).Count > 0,
                EsCorporativo = identificacion.Corporativo != null,
                CodCliente = cliente?.CodCliente ?? 0,
                RazonSocial = cliente?.RazonSocial,
            });
        });

        // A 3-digit code by SMS, unless another user has validated that number. A resend replaces the code.
        app.MapPost("vi/celular", (PedidoAltaCelular p) =>
        {
            if (estado.Identificaciones.GetValueOrDefault(p.IdIdentificacion) is not { } identificacion)
            {
                return Results.BadRequest();
            }
            var disponible = estado.UsuarioConCelular(p.CodArea, p.Numero) == null;
            if (disponible)
            {
                identificacion.CodArea = p.CodArea.Trim();
                identificacion.Numero = p.Numero.Trim();
                identificacion.CelularValidado = false;
                identificacion.CodigoSms = Estado.NuevoCodigo(3);
                estado.Buzon.EnviarCodigo("SMS", $"{identificacion.CodArea} {identificacion.Numero}", identificacion.CodigoSms);
            }
            return Results.Ok(new { Enviado = disponible, SmsPrefijo = "", CelularDisponible = disponible });
        });

        app.MapPost("vi/celulartoken", (PedidoAltaCelularToken p) =>
        {
            if (estado.Identificaciones.GetValueOrDefault(p.IdIdentificacion) is not { } identificacion)
            {
                return Results.BadRequest();
            }
            var valido = identificacion.CodigoSms != null && identificacion.CodigoSms == p.TokenSms;
            if (valido)
            {
                identificacion.CodigoSms = null;
                identificacion.CelularValidado = true;
            }
            return Results.Ok(new { Valido = valido });
        });

        // One try each: the typed procedure number, and the scanned barcode, whose every field must be the person's.
        // With nothing left to try the document is blocked.
        app.MapPost("vi/validardni", (PedidoAltaValidarDni p) =>
        {
            if (estado.Identificaciones.GetValueOrDefault(p.IdIdentificacion) is not { } identificacion)
            {
                return Results.BadRequest();
            }
            var persona = identificacion.Persona;
            var coincide = persona.NroTramite != null && Estado.Dni(p.Documento) == persona.Documento
                && Estado.Digitos(p.NroTramite) == Estado.Digitos(persona.NroTramite);
            if (p.Escaneado)
            {
                identificacion.EscaneoUsado = true;
                coincide = coincide
                    && Estado.Normalizar(p.Apellido) == Estado.Normalizar(persona.Apellido)
                    && Estado.Normalizar(p.Nombre) == Estado.Normalizar(persona.Nombre)
                    && string.Equals(p.Sexo?.Trim(), persona.Sexo, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(p.Ejemplar?.Trim(), persona.Ejemplar, StringComparison.OrdinalIgnoreCase)
                    && Estado.MismaFecha(p.FechaNacimiento, persona.FechaNacimiento)
                    && Estado.MismaFecha(p.FechaEmision, persona.FechaEmisionDni);
            }
            else
            {
                identificacion.NroTramiteUsado = true;
            }
            identificacion.DniValidado |= coincide;
            return Results.Ok(new { Validado = coincide, Bloqueado = Bloquear(identificacion, estado) });
        });

        // Questions from the person's data; a new set on every call.
        app.MapGet("vi/cuestionario", (int idIdentificacion) =>
        {
            if (estado.Identificaciones.GetValueOrDefault(idIdentificacion) is not { } identificacion
                || identificacion.CuestionarioIntentos >= estado.IntentosCuestionario)
            {
                return Results.BadRequest();
            }
            identificacion.Preguntas = Preguntas.Armar(identificacion.Persona, estado, estado.PreguntasCuestionario);
            return Results.Ok(new { Preguntas = identificacion.Preguntas.Select(q => q.Publica()), TimeOutPregunta = estado.SegundosPorPregunta });
        });

        // Passed only with every question answered right. Each answer sheet, even an empty one, spends an attempt.
        app.MapPost("vi/cuestionario", (PedidoAltaCuestionario p) =>
        {
            if (estado.Identificaciones.GetValueOrDefault(p.IdIdentificacion) is not { } identificacion)
            {
                return Results.BadRequest();
            }
            var respuestas = p.Respuestas ?? [];
            var valido = identificacion.Preguntas != null
                && identificacion.Preguntas.All(q => respuestas.Any(r => r.IdPregunta == q.Numero && r.IdOpcion == q.IdCorrecta));
            identificacion.Preguntas = null;
            identificacion.CuestionarioIntentos++;
            identificacion.CuestionarioAprobado |= valido;
            Bloquear(identificacion, estado);
            return Results.Ok(new { Valido = valido, PuedeRepetir = !valido && identificacion.CuestionarioIntentos < estado.IntentosCuestionario });
        });

        // Needs the e-mail verified and the identity proven (DNI or questionnaire). An existing customer sends no
        // password and keeps the one it has; anyone else must send a valid one.
        app.MapPost("usuario/crear", (PedidoCrearUsuario p, HttpContext ctx) =>
        {
            if (estado.Identificaciones.GetValueOrDefault(p.IdIdentificacion) is not { } identificacion
                || !identificacion.EmailValidado || !(identificacion.DniValidado || identificacion.CuestionarioAprobado)
                || estado.CuentaPorDocumento(identificacion.Documento) != null)
            {
                return Results.BadRequest();
            }
            var clave = string.IsNullOrEmpty(p.Clave) && identificacion.ClienteUR != null ? identificacion.ClienteUR.Clave : p.Clave;
            if (!Estado.ClaveValida(clave))
            {
                return Results.Ok(new { Usuario = (string)null, Token = (string)null, CredencialesInvalidas = true, Invitado = false });
            }
            var persona = identificacion.Persona;
            var usuario = new Usuario
            {
                IdUsuario = estado.Usuarios.Select(u => u.IdUsuario).DefaultIfEmpty().Max() + 1,
                Documento = identificacion.Documento,
                Dni = persona.Documento,
                Nombre = persona.Nombre,
                Apellido = persona.Apellido,
                RazonSocial = identificacion.Corporativo?.RazonSocial,
                Clave = clave,
                Email = identificacion.Email,
                CodArea = identificacion.CodArea,
                Numero = identificacion.Numero,
                CelularValidado = identificacion.CelularValidado,
                Creditos = estado.CreditosIniciales,
                TokenNotificacion = p.TokenNotificacion,
                // An id freed by a deleted account can come back: that account's tokens are void for this one.
                SesionesDesde = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            };
            estado.Usuarios.Add(usuario);
            estado.RegistrarDispositivo(ctx.Uuid(), usuario.Dni);
            return Results.Ok(new { Usuario = usuario.Documento, Token = estado.EmitirToken(usuario), CredencialesInvalidas = false, Invitado = false });
        });
    }

    /// <summary>Every typed word is one of the registry's: "Sofia" matches "Sofía Belén".</summary>
    private static bool NombresCoinciden(string escrito, string registrado)
    {
        var palabras = Estado.Normalizar(escrito).Split(' ', StringSplitOptions.RemoveEmptyEntries);
        return palabras.Length > 0 && palabras.All(Estado.Normalizar(registrado).Split(' ').Contains);
    }

    private static bool Bloquear(Identificacion identificacion, Estado estado)
    {
        var bloquear = identificacion.SinDesafios(estado);
        if (bloquear)
        {
            estado.Bloqueados.Add(identificacion.Persona.Documento);
        }
        return bloquear;
    }
}
