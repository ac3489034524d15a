// Phone stand-in: the console program that plays the phone for the app, used because no Android runs here.
// It starts the app (Dispositivo.cs), prints the glass (Pantalla.cs), and reads commands from stdin, one a
// line, so that a person or a script can drive it; after each command it waits for the UI work to settle.
// Settings: --datos DIR (or TALSAVAN_DATOS), --id ID (or TALSAVAN_ID_DISPOSITIVO), --version V (or
// TALSAVAN_VERSION_APP); the app reads its own (TALSAVAN_URL_SERVICIO, …) from the environment.
using Telefono;

string Argumento(string nombre)
{
    var i = Array.IndexOf(args, nombre);
    return i >= 0 && i + 1 < args.Length ? args[i + 1] : null;
}

Console.OutputEncoding = System.Text.Encoding.UTF8;
Dispositivo.Aviso += texto => Console.WriteLine($"[teléfono] {texto}");
Dispositivo.Iniciar(Argumento("--datos"), Argumento("--id"), Argumento("--version"));
var pantalla = new Pantalla();
Console.WriteLine(Pantalla.Ayuda);
Dispositivo.EsperarCalma();
Console.Write(Dispositivo.EnUI(pantalla.Dibujar));

while (true)
{
    if (!Console.IsInputRedirected)
        Console.Write("> ");
    var linea = Console.ReadLine();
    if (linea == null || linea.Trim() == "salir")
        break;
    if (Console.IsInputRedirected)
        Console.WriteLine($"> {linea}");

    var mensaje = Dispositivo.EnUI(() => pantalla.Ejecutar(linea));
    if (mensaje != null)
        Console.WriteLine(mensaje);
    Dispositivo.EsperarCalma();
    Console.Write(Dispositivo.EnUI(pantalla.Dibujar));
}
