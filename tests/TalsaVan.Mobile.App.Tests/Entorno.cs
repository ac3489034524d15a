using System.Runtime.CompilerServices;

namespace TalsaVan.Mobile.App.Tests;

// The tests' own settings, given before the app reads Constantes: a test key and IV (the code's are placeholders).
static class Entorno
{
    public const string Clave = "clave-de-prueba-32-bytes-0123456";
    public const string IV = "iv-de-prueba-16b";

    [ModuleInitializer]
    internal static void Iniciar()
    {
        Environment.SetEnvironmentVariable("TALSAVAN_CLAVE_CIFRADO", Clave);
        Environment.SetEnvironmentVariable("TALSAVAN_IV_CIFRADO", IV);
    }
}
