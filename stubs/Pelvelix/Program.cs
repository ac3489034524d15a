// A stand-in for the Pelvelix backend server, used because the real service cannot be reached from here.
// It speaks the app's protocol as src/Services/Pelvelix/BaseService.cs and src/Utils/Criptografia.cs define it, and
// answers every call from the state in Estado (seeded from datos.json, or kept in PELVELIX_ESTADO between starts).
// Codes "sent" by e-mail or SMS go to the Buzon.
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Pelvelix;

Servidor.Construir(args).Run();

namespace Pelvelix
{
    /// <summary>
    /// Settings, from environment variables or arguments (--NOMBRE=valor). The key and IV are the app's own
    /// (TALSAVAN_CLAVE_CIFRADO, TALSAVAN_IV_CIFRADO), read as UTF-8 bytes. ArchivoEstado (PELVELIX_ESTADO) is the file
    /// that keeps the state between starts; without it nothing is written.
    /// </summary>
    public record Ajustes(int Puerto, string Datos, string Buzon, string VersionMinima, int LimiteDiario, int MinutosSesion,
        byte[] Clave, byte[] Iv, string ArchivoEstado)
    {
        public static Ajustes Leer(IConfiguration config)
        {
            string Valor(string nombre, string porDefecto) => string.IsNullOrWhiteSpace(config[nombre]) ? porDefecto : config[nombre];
            if (string.IsNullOrEmpty(config["TALSAVAN_CLAVE_CIFRADO"]) || string.IsNullOrEmpty(config["TALSAVAN_IV_CIFRADO"]))
            {
                throw new InvalidOperationException("Faltan TALSAVAN_CLAVE_CIFRADO y TALSAVAN_IV_CIFRADO (los mismos que usa la app).");
            }
            return new Ajustes(
                int.Parse(Valor("PELVELIX_PUERTO", "5080")),
                Valor("PELVELIX_DATOS", Path.Combine(AppContext.BaseDirectory, "datos.json")),
                Valor("PELVELIX_BUZON", Path.Combine(Path.GetTempPath(), "pelvelix-buzon.txt")),
                Valor("PELVELIX_VERSION_MINIMA", "1.0.0"),
                int.Parse(Valor("PELVELIX_LIMITE_DIARIO", "20")),
                int.Parse(Valor("PELVELIX_MINUTOS_SESION", "60")),
                Encoding.UTF8.GetBytes(config["TALSAVAN_CLAVE_CIFRADO"]),
                Encoding.UTF8.GetBytes(config["TALSAVAN_IV_CIFRADO"]),
                Valor("PELVELIX_ESTADO", null));
        }
    }

    public static class Servidor
    {
        /// <summary>
        /// Builds the server without starting it, so a test can start it in its own process and read its Estado
        /// from app.Services. Port 0 takes a free port; the address is printed once it listens.
        /// </summary>
        public static WebApplication Construir(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            var ajustes = Ajustes.Leer(builder.Configuration);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, ajustes.Puerto));
            // The app reads the answers with Newtonsoft and its DTOs' PascalCase names.
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
            var estado = Estado.Cargar(ajustes);
            builder.Services.AddSingleton(estado);

            var app = builder.Build();
            // First: routing picks the endpoint by the content type, which the protocol rewrites from application/enc.
            app.Use(new Protocolo(estado).Atender);
            // The app's base URL may carry the real service's path; both forms are served.
            app.UsePathBase("/v2/api");
            app.UseRouting();

            RutasUsuario.MapUsuario(app, estado);
            RutasAlta.MapAlta(app, estado);
            RutasRecupero.MapRecupero(app, estado);
            RutasPerfil.MapPerfil(app, estado);
            RutasInforme.MapInforme(app, estado);
            RutasNotificaciones.MapNotificaciones(app, estado);
            RutasReclamos.MapReclamos(app, estado);

            app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine($"Pelvelix escuchando en {string.Join(", ", app.Urls)}"));
            return app;
        }
    }

    /// <summary>AES-CBC/PKCS7 with the app's key and IV, in Base64, as Criptografia does.</summary>
    public class Cifrado
    {
        private readonly byte[] clave;
        private readonly byte[] iv;

        public Cifrado(byte[] clave, byte[] iv)
        {
            if (iv.Length != 16)
            {
                throw new InvalidOperationException("TALSAVAN_IV_CIFRADO debe tener 16 bytes.");
            }
            using var aes = Aes.Create();
            aes.Key = clave;
            this.clave = clave;
            this.iv = iv;
        }

        public string Cifrar(string texto)
        {
            using var aes = Aes.Create();
            aes.Key = clave;
            return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(texto), iv, PaddingMode.PKCS7));
        }

        public string Descifrar(string base64)
        {
            using var aes = Aes.Create();
            aes.Key = clave;
            return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(base64), iv, PaddingMode.PKCS7)).TrimStart('\uFEFF');
        }
    }

    /// <summary>
    /// The protocol around every call: the Version header (409 below the minimum), the X-Requested device header,
    /// encrypted bodies ("application/enc") and the encrypted GET data in "t", and encrypted JSON answers.
    /// Calls are served one at a time, so the handlers share the state without locks. After a call other than a GET (GETs
    /// change only what is not kept) the state is saved to PELVELIX_ESTADO, still under the lock.
    /// </summary>
    public class Protocolo(Estado estado)
    {
        public async Task Atender(HttpContext ctx, RequestDelegate siguiente)
        {
            var pedido = ctx.Request;
            if (CompararVersiones(pedido.Headers["Version"], estado.Ajustes.VersionMinima) < 0)
            {
                ctx.Response.StatusCode = StatusCodes.Status409Conflict;
                return;
            }
            LeerEncabezadoRequested(ctx);
            try
            {
                if (pedido.ContentType?.Contains("application/enc", StringComparison.OrdinalIgnoreCase) == true)
                {
                    var cuerpo = await new StreamReader(pedido.Body).ReadToEndAsync();
                    pedido.Body = new MemoryStream(Encoding.UTF8.GetBytes(estado.Cifrado.Descifrar(cuerpo)));
                    pedido.ContentType = "application/json";
                }
                // The app puts the Base64 in the query unescaped, so "t" is read raw: a '+' stays a '+'.
                var t = pedido.QueryString.Value?.TrimStart('?').Split('&').FirstOrDefault(p => p.StartsWith("t="))?[2..];
                if (t != null)
                {
                    pedido.QueryString = QueryString.Create(estado.Cifrado.Descifrar(Uri.UnescapeDataString(t))
                        .Split('&', StringSplitOptions.RemoveEmptyEntries)
                        .Select(par => par.Split('=', 2))
                        .Select(par => new KeyValuePair<string, string>(par[0], par.Length > 1 ? par[1] : "")));
                }
            }
            catch (Exception e) when (e is FormatException or CryptographicException)
            {
                ctx.Response.StatusCode = StatusCodes.Status400BadRequest;
                return;
            }

            var respuesta = ctx.Response;
            var original = respuesta.Body;
            var buffer = new MemoryStream();
            respuesta.Body = buffer;
            await estado.Cerrojo.WaitAsync();
            try
            {
                await siguiente(ctx);
                if (!HttpMethods.IsGet(pedido.Method))
                {
                    estado.Guardar();
                }
            }
            finally
            {
                estado.Cerrojo.Release();
                respuesta.Body = original;
            }

            var bytes = buffer.ToArray();
            if (respuesta.ContentType?.StartsWith("application/json") == true)
            {
                bytes = Encoding.UTF8.GetBytes(estado.Cifrado.Cifrar(Encoding.UTF8.GetString(bytes)));
                respuesta.ContentType = "application/enc";
            }
            respuesta.ContentLength = bytes.Length;
            await original.WriteAsync(bytes);
        }

        /// <summary>
        /// X-Requested is Encriptar(EncriptarTexto("Uuid" or "Documento|Uuid")): EncriptarTexto is the UTF-8 hex with
        /// its first two digits moved to the end. Without a readable header neither value is known.
        /// </summary>
        private void LeerEncabezadoRequested(HttpContext ctx)
        {
            try
            {
                var hex = estado.Cifrado.Descifrar(ctx.Request.Headers["X-Requested"].ToString());
                var valor = Encoding.UTF8.GetString(Convert.FromHexString(hex[^2..] + hex[..^2])).Split('|', 2);
                ctx.Items["Uuid"] = valor[^1];
                ctx.Items["Documento"] = valor.Length == 2 ? valor[0] : null;
            }
            catch (Exception)
            {
                ctx.Items["Uuid"] = null;
            }
        }

        /// <summary>Compares dotted versions part by part as numbers; a missing or unreadable part counts as 0.</summary>
        public static int CompararVersiones(string a, string b)
        {
            int[] Partes(string v) => (v ?? "").Split('.').Select(p => int.TryParse(p, out var n) ? n : 0).ToArray();
            var x = Partes(a);
            var y = Partes(b);
            for (var i = 0; i < Math.Max(x.Length, y.Length); i++)
            {
                var diferencia = (i < x.Length ? x[i] : 0).CompareTo(i < y.Length ? y[i] : 0);
                if (diferencia != 0)
                {
                    return diferencia;
                }
            }
            return 0;
        }
    }

    /// <summary>What the handlers read from a call, and the per-call checks they opt into.</summary>
    public static class Contexto
    {
        /// <summary>The device id from X-Requested.</summary>
        public static string Uuid(this HttpContext ctx) => ctx.Items["Uuid"] as string;

        /// <summary>The user of the session, once ConSesion has let the call through.</summary>
        public static Usuario Usuario(this HttpContext ctx) => (Usuario)ctx.Items["Usuario"];

        /// <summary>
        /// The call needs a session: the Bearer token must be current and X-Requested must carry the same user's
        /// Documento, else 401. The answer's X-Requested header carries the token to use from now on (a refreshed
        /// one past half its life), which the app takes in place of its own (BaseService.AnalizarRespuesta).
        /// </summary>
        public static RouteHandlerBuilder ConSesion(this RouteHandlerBuilder ruta) => ruta.AddEndpointFilter(async (c, siguiente) =>
        {
            var ctx = c.HttpContext;
            var estado = ctx.RequestServices.GetRequiredService<Estado>();
            var token = ctx.Request.Headers.Authorization.ToString().Replace("Bearer", "").Trim();
            var usuario = estado.UsuarioDelToken(token, out var vigente);
            if (usuario == null || Estado.Digitos(ctx.Items["Documento"] as string) != Estado.Digitos(usuario.Documento))
            {
                return Results.Unauthorized();
            }
            ctx.Items["Usuario"] = usuario;
            ctx.Response.Headers["X-Requested"] = vigente;
            return await siguiente(c);
        });

        /// <summary>The call spends the user's daily use: past the daily-limit setting it gets 403. Goes after ConSesion.</summary>
        public static RouteHandlerBuilder GastaUsoDiario(this RouteHandlerBuilder ruta) => ruta.AddEndpointFilter(async (c, siguiente) =>
        {
            var estado = c.HttpContext.RequestServices.GetRequiredService<Estado>();
            return estado.GastarUsoDiario(c.HttpContext.Usuario()) ? await siguiente(c) : Results.StatusCode(StatusCodes.Status403Forbidden);
        });
    }
}
