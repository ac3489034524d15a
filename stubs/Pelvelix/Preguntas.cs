// Part of the Pelvelix stand-in (see Program.cs): identity questions built from a registry person's data, each with
// four options of which exactly one is right; the wrong ones come from other people of the registry.
namespace Pelvelix;

public record Opcion(int IdOpcion, string Texto);

public record Pregunta(int Numero, string Texto, List<Opcion> Opciones, int IdCorrecta)
{
    /// <summary>What the app gets (PreguntaDto): the right option stays on the server.</summary>
    public object Publica() => new { Texto, Numero, Opciones };
}

public static class Preguntas
{
    private static readonly string[] Meses =
        ["Enero", "Febrero", "Marzo", "Abril", "Mayo", "Junio", "Julio", "Agosto", "Septiembre", "Octubre", "Noviembre", "Diciembre"];

    /// <summary>Up to cantidad questions, drawn at random from those the person's data allows.</summary>
    public static List<Pregunta> Armar(Persona persona, Estado estado, int cantidad)
    {
        var otras = estado.Personas.Where(p => p != persona && p.Categoria == "PERSONAS").ToList();
        var otrosDomicilios = otras.SelectMany(p => p.Domicilios).ToList();
        var candidatas = new List<(string Texto, string Correcta, IEnumerable<string> Otras)>();
        if (persona.FechaNacimiento is { } nacimiento)
        {
            candidatas.Add(("¿En qué año naciste?", $"{nacimiento.Year}",
                Enumerable.Range(-6, 13).Where(d => d != 0).Select(d => $"{nacimiento.Year + d}")));
            candidatas.Add(("¿En qué mes naciste?", Meses[nacimiento.Month - 1], Meses));
        }
        if (persona.Domicilios.FirstOrDefault() is { } domicilio)
        {
            candidatas.Add(("¿En cuál de estas calles tenés o tuviste un domicilio?", domicilio.Calle, otrosDomicilios.Select(d => d.Calle)));
            candidatas.Add(("¿En qué localidad está tu domicilio?", domicilio.Localidad, otrosDomicilios.Select(d => d.Localidad)));
        }
        candidatas.Add(("¿Para cuál de estas empresas trabajás o trabajaste?", persona.Empleador ?? "Ninguna de las anteriores",
            otras.Select(p => p.Empleador).Where(e => e != null)));
        if (persona.Deudas.FirstOrDefault() is { } deuda)
        {
            candidatas.Add(("¿Con cuál de estas entidades tenés o tuviste un crédito?", deuda.Entidad,
                otras.SelectMany(p => p.Deudas).Select(d => d.Entidad)));
        }

        return candidatas.OrderBy(_ => Random.Shared.Next()).Take(cantidad)
            .Select((c, i) => Armar(i + 1, c.Texto, c.Correcta, c.Otras)).ToList();
    }

    private static Pregunta Armar(int numero, string texto, string correcta, IEnumerable<string> otras)
    {
        var textos = otras.Where(o => !string.Equals(o, correcta, StringComparison.OrdinalIgnoreCase)).Distinct()
            .OrderBy(_ => Random.Shared.Next()).Take(3).Append(correcta)
            .OrderBy(_ => Random.Shared.Next()).ToList();
        var opciones = textos.Select((t, i) => new Opcion(numero * 10 + i + 1, t)).ToList();
        return new Pregunta(numero, texto, opciones, opciones.Single(o => o.Texto == correcta).IdOpcion);
    }
}
