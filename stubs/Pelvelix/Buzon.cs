// Part of the Pelvelix stand-in (see Program.cs): the outbox. What the service would send by e-mail or SMS is printed
// on the server's console and appended to the outbox file (PELVELIX_BUZON), where the person at the phone reads it.
namespace Pelvelix;

public record Mensaje(DateTime Fecha, string Canal, string Destino, string Texto, string Codigo);

public class Buzon(string archivo)
{
    private readonly List<Mensaje> mensajes = [];

    public IReadOnlyList<Mensaje> Mensajes => mensajes;

    /// <summary>canal is "EMAIL" or "SMS"; codigo, when there is one, is also in the text.</summary>
    public void Enviar(string canal, string destino, string texto, string codigo = null)
    {
        var mensaje = new Mensaje(DateTime.Now, canal, destino, texto, codigo);
        mensajes.Add(mensaje);
        var linea = $"{mensaje.Fecha:yyyy-MM-dd HH:mm:ss} {canal} a {destino}: {texto}";
        Console.WriteLine($"[buzón] {linea}");
        File.AppendAllText(archivo, linea + Environment.NewLine);
    }

    public void EnviarCodigo(string canal, string destino, string codigo) =>
        Enviar(canal, destino, $"Tu código de verificación es {codigo}", codigo);
}
