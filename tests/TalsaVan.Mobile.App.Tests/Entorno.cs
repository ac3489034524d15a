using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace TalsaVan.Mobile.App.Tests;

// The tests' own settings, given before the app reads Constantes: a test key and IV (the code's are placeholders), and
// the URL of the server stand-in on a free loopback port, which each test's server takes.
static class Entorno
{
    public const string Clave = "clave-de-prueba-32-bytes-0123456";
    public const string IV = "iv-de-prueba-16b";
    public static int Puerto { get; private set; }

    [ModuleInitializer]
    internal static void Iniciar()
    {
        var libre = new TcpListener(IPAddress.Loopback, 0);
        libre.Start();
        Puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
        libre.Stop();
        Environment.SetEnvironmentVariable("TALSAVAN_CLAVE_CIFRADO", Clave);
        Environment.SetEnvironmentVariable("TALSAVAN_IV_CIFRADO", IV);
        Environment.SetEnvironmentVariable("TALSAVAN_URL_SERVICIO", $"http://127.0.0.1:{Puerto}");
    }
}
