// Part of the Pelvelix stand-in (see Program.cs): the report, the full PDF, sharing and the localizador (issue 8).
using System.Globalization;
using System.Net;
using System.Text;

namespace Pelvelix;

public static class RutasInforme
{
    public record PedidoInforme(string Data, int TipoAcceso, string Documento, string Denominacion);
    public record PedidoCompartirInforme(string Email);
    /// <summary>The numbers are read as text: the app sends a missing one as "EdadDesde=", which does not bind to int?.</summary>
    public record PedidoLocalizador(string Documento, string Denominacion, string Categoria, string EdadDesde, string EdadHasta,
        string AnioNacimiento, string Provincia, string Localidad, string DenominacionEmpleador);

    public static void MapInforme(WebApplication app, Estado estado)
    {
        // TipoAcceso 1 is the user's own report, free. TipoAcceso 2 is a third party's (its Documento): it spends the
        // daily use and one credit; with no credits left the answer says so (TieneCreditos false) and the HTML tells it.
        app.MapPost("informe", (PedidoInforme p, HttpContext ctx) =>
        {
            var usuario = ctx.Usuario();
            var tercero = p.TipoAcceso == 2;
            var persona = tercero ? estado.PersonaPorDocumento(p.Documento) : estado.PersonaDe(usuario);
            if (persona == null)
            {
                return Results.NotFound();
            }
            if (tercero && !estado.GastarUsoDiario(usuario))
            {
                return Results.StatusCode(StatusCodes.Status403Forbidden);
            }
            List<object> resultados;
            if (tercero && usuario.Creditos <= 0)
            {
                resultados = [new { Prefijo = "SIN_CREDITOS", ContenidoHtml = "<meta charset=\"utf-8\"><h3>No tenés créditos disponibles</h3>"
                    + $"<p>No se pudo consultar el informe de {Html(persona.Denominacion)}: para buscar informes de terceros necesitás créditos.</p>" }];
            }
            else
            {
                if (tercero)
                {
                    usuario.Creditos--;
                    usuario.InformesConsultados.Add(Clave(persona));
                }
                resultados = Secciones(persona, false).Select((s, i) => (object)new
                {
                    Prefijo = s.Titulo.ToUpperInvariant(),
                    ContenidoHtml = (i == 0 ? $"<meta charset=\"utf-8\"><h2>Informe de {Html(persona.Denominacion)}</h2>" : "")
                        + $"<h3>{Html(s.Titulo)}</h3><ul>{string.Concat(s.Lineas.Select(l => $"<li>{Html(l)}</li>"))}</ul>",
                }).ToList();
            }
            return Results.Ok(new
            {
                Resultados = resultados,
                UrlInformeCompleto = $"{ctx.Request.Scheme}://{ctx.Request.Host}{ctx.Request.PathBase}/informecompleto",
                TieneCreditos = usuario.Creditos > 0,
                usuario.Creditos,
            });
        }).ConSesion();

        // The user's own full report, by e-mail: the text of the PDF goes to the outbox, addressed to Email.
        app.MapPost("informe/compartir", (PedidoCompartirInforme p, HttpContext ctx) =>
        {
            var usuario = ctx.Usuario();
            var persona = estado.PersonaDe(usuario);
            if (persona == null || !estado.EmailPermitido(p.Email))
            {
                return Results.BadRequest();
            }
            var texto = string.Join(" | ", Secciones(persona, true).Select(s => $"{s.Titulo}: {string.Join("; ", s.Lineas)}"));
            estado.Buzon.Enviar("EMAIL", p.Email.Trim(), $"{usuario.Nombre} {usuario.Apellido} te compartió su informe completo. {texto}");
            return Results.Ok();
        }).ConSesion();

        // The full report as a PDF: the user's own (the user's Documento or DNI, or none), or a third party's that the
        // user has already consulted (POST informe spent its credit); that one counts as a daily use.
        app.MapGet("informecompleto", (string documento, HttpContext ctx) =>
        {
            var usuario = ctx.Usuario();
            var propio = string.IsNullOrWhiteSpace(documento) || Estado.Digitos(documento) == Estado.Digitos(usuario.Documento)
                || Estado.Digitos(documento) == usuario.Dni;
            var persona = propio ? estado.PersonaDe(usuario) : estado.PersonaPorDocumento(documento);
            if (persona == null)
            {
                return Results.NotFound();
            }
            if (!propio && !usuario.InformesConsultados.Contains(Clave(persona)))
            {
                return Results.StatusCode(StatusCodes.Status402PaymentRequired);
            }
            if (!propio && !estado.GastarUsoDiario(usuario))
            {
                return Results.StatusCode(StatusCodes.Status403Forbidden);
            }
            var lineas = new List<(string Texto, bool Negrita)> { ($"Informe completo de {persona.Denominacion}", true), ("", false) };
            foreach (var seccion in Secciones(persona, true))
            {
                lineas.Add((seccion.Titulo, true));
                lineas.AddRange(seccion.Lineas.Select(l => ($"- {l}", false)));
                lineas.Add(("", false));
            }
            return Results.File(Pdf($"Informe completo de {persona.Denominacion}", lineas), "application/pdf");
        }).ConSesion();

        // Searches the registry by document (a DNI, or a CUIT) and by name words (every word must begin a word of the
        // person's name or company name), then narrows by the advanced filters. All matches are returned: the app
        // itself asks to narrow a list of more than Constantes.MaxResultadoLocalizador.
        app.MapGet("localizador", ([AsParameters] PedidoLocalizador p) =>
        {
            var digitos = Estado.Digitos(p.Documento);
            var palabras = Estado.Normalizar(Palabras(p.Denominacion)).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var hoy = DateOnly.FromDateTime(DateTime.Today);
            var (edadDesde, edadHasta, anio, provincia) = (Entero(p.EdadDesde), Entero(p.EdadHasta), Entero(p.AnioNacimiento), Entero(p.Provincia));
            var resultados = estado.Personas
                .Where(x => digitos == "" || (digitos.Length == 11 ? x.Cuit == digitos : x.Documento == digitos))
                .Where(x => palabras.All(palabra => Estado.Normalizar(Palabras(x.Denominacion)).Split(' ').Any(n => n.StartsWith(palabra))))
                .Where(x => string.IsNullOrWhiteSpace(p.Categoria) || string.Equals(x.Categoria, p.Categoria.Trim(), StringComparison.OrdinalIgnoreCase))
                .Where(x => edadDesde == null || Edad(x, hoy) >= edadDesde)
                .Where(x => edadHasta == null || Edad(x, hoy) <= edadHasta)
                .Where(x => anio == null || x.FechaNacimiento?.Year == anio)
                .Where(x => provincia == null || x.Domicilios.Any(d => d.IdProvincia == provincia))
                .Where(x => string.IsNullOrWhiteSpace(p.Localidad) || x.Domicilios.Any(d => Estado.Normalizar(d.Localidad).Contains(Estado.Normalizar(p.Localidad))))
                .Where(x => string.IsNullOrWhiteSpace(p.DenominacionEmpleador) || Estado.Normalizar(x.Empleador).Contains(Estado.Normalizar(p.DenominacionEmpleador)))
                .OrderBy(x => Estado.Normalizar(x.Denominacion))
                .Select(x =>
                {
                    var principal = x.Domicilios.FirstOrDefault(d => d.EsAfip) ?? x.Domicilios.FirstOrDefault();
                    return new
                    {
                        Documento = Clave(x),
                        x.Denominacion,
                        x.IdActividad,
                        x.Actividad,
                        IdProvincia = principal?.IdProvincia ?? 0,
                        principal?.Provincia,
                        Edad = Edad(x, hoy),
                        Domicilios = x.Domicilios.Select(d => new { Direccion = Direccion(d), d.IdProvincia, d.Provincia, d.EsAfip, d.Localidad }).ToList(),
                    };
                })
                .ToList();
            return new { Resultados = resultados };
        }).ConSesion().GastaUsoDiario();
    }

    /// <summary>The document a person is known by in results and reports: the CUIT, else the DNI.</summary>
    private static string Clave(Persona persona) => persona.Cuit ?? persona.Documento;

    private static int? Entero(string texto) => int.TryParse(texto, out var numero) ? numero : null;

    private static int? Edad(Persona persona, DateOnly hoy)
    {
        if (persona.FechaNacimiento is not { } nacimiento)
        {
            return null;
        }
        var edad = hoy.Year - nacimiento.Year;
        return nacimiento.AddYears(edad) > hoy ? edad - 1 : edad;
    }

    /// <summary>Letters, digits and spaces only, so "S.R.L." is one word, as typed without dots.</summary>
    private static string Palabras(string texto) =>
        new string((texto ?? "").Where(c => char.IsLetterOrDigit(c) || c == ' ').ToArray());

    private static string Direccion(Domicilio d) =>
        $"{d.Calle} {d.Numero}" + (d.Piso != null ? $" Piso {d.Piso}" : "") + (d.Depto != null ? $" Dto. {d.Depto}" : "");

    private static string Html(string texto) => WebUtility.HtmlEncode(texto);

    private static string Monto(decimal monto) =>
        "$ " + monto.ToString("N2", new NumberFormatInfo { NumberGroupSeparator = ".", NumberDecimalSeparator = "," });

    /// <summary>
    /// The report's sections, from the registry data. The summary (HTML) and the full report (PDF, e-mail) share them;
    /// the full one adds the DNI card, each debt's period and the date of issue.
    /// </summary>
    private static List<(string Titulo, List<string> Lineas)> Secciones(Persona p, bool completo)
    {
        var hoy = DateOnly.FromDateTime(DateTime.Today);
        var empresa = p.Categoria == "EMPRESAS";
        var datos = new List<string>();
        if (empresa)
        {
            datos.Add($"Razón social: {p.RazonSocial}");
        }
        else
        {
            datos.Add($"Apellido y nombre: {p.Apellido} {p.Nombre}");
            datos.Add($"DNI: {p.Documento}");
        }
        datos.Add($"CUIT/CUIL: {p.Cuit}");
        if (!empresa)
        {
            datos.Add($"Sexo: {(p.Sexo == "F" ? "Femenino" : "Masculino")}");
            if (p.FechaNacimiento != null)
            {
                datos.Add($"Fecha de nacimiento: {p.FechaNacimiento:dd/MM/yyyy} ({Edad(p, hoy)} años)");
            }
            if (completo && p.FechaEmisionDni != null)
            {
                datos.Add($"DNI ejemplar {p.Ejemplar}, emitido el {p.FechaEmisionDni:dd/MM/yyyy}, vence el {p.FechaVencimientoDni:dd/MM/yyyy}");
            }
        }
        datos.Add($"Actividad: {p.Actividad ?? "Sin actividad informada"}");
        if (!empresa)
        {
            datos.Add($"Empleador: {p.Empleador ?? "Sin empleador informado"}");
        }

        var domicilios = p.Domicilios.Select(d =>
            $"{Direccion(d)}, {d.Localidad}" + (d.CodPostal != null ? $" (CP {d.CodPostal})" : "")
            + (d.Provincia != null ? $", {d.Provincia}" : "") + (d.EsAfip ? " - domicilio fiscal" : "")).ToList();

        string[] situaciones = ["", "Normal", "Riesgo bajo", "Riesgo medio", "Riesgo alto", "Irrecuperable"];
        var deudas = p.Deudas.Select(d =>
            $"{d.Entidad}: {Monto(d.Monto)}, situación {d.Situacion} ({situaciones[Math.Clamp(d.Situacion, 0, 5)]})"
            + (completo ? $", período {d.Periodo}" : "")).ToList();
        if (deudas.Count > 0)
        {
            deudas.Add($"Total adeudado: {Monto(p.Deudas.Sum(d => d.Monto))}; peor situación: {p.Deudas.Max(d => d.Situacion)}");
        }

        var secciones = new List<(string, List<string>)>
        {
            (empresa ? "Datos de la empresa" : "Datos personales", datos),
            ("Domicilios", domicilios.Count > 0 ? domicilios : ["Sin domicilios informados"]),
            ("Deudas en el sistema financiero", deudas.Count > 0 ? deudas : ["Sin deudas informadas"]),
            ("Cheques rechazados", [p.ChequesRechazados > 0 ? $"{p.ChequesRechazados} cheques rechazados" : "Sin cheques rechazados"]),
        };
        if (completo)
        {
            secciones.Add(("Emisión", [$"Informe emitido el {DateTime.Now:dd/MM/yyyy HH:mm} por Pelvelix"]));
        }
        return secciones;
    }

    /// <summary>
    /// A minimal PDF: A4 pages of Helvetica text (bold lines in Helvetica-Bold), WinAnsi-encoded, with the byte offsets
    /// of every object in the xref table.
    /// </summary>
    private static byte[] Pdf(string titulo, List<(string Texto, bool Negrita)> lineas)
    {
        const int porPagina = 50;
        string Cadena(string texto) => "(" + texto.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ")";
        // Wrap long lines at word boundaries (about 90 characters fit a line at 10 points).
        var renglones = new List<(string Texto, bool Negrita)>();
        foreach (var (texto, negrita) in lineas)
        {
            var actual = "";
            foreach (var palabra in texto.Split(' '))
            {
                if (actual.Length + palabra.Length + 1 > 90 && actual.Trim() != "")
                {
                    renglones.Add((actual, negrita));
                    actual = "      ";
                }
                actual = actual == "" ? palabra : $"{actual} {palabra}";
            }
            renglones.Add((actual, negrita));
        }
        var paginas = renglones.Chunk(porPagina).ToList();

        // Objects: 1 catalog, 2 pages, 3 and 4 the fonts, 5 the info, then a page and its content for each page.
        var objetos = new List<string>
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            $"<< /Type /Pages /Kids [{string.Join(" ", paginas.Select((_, i) => $"{6 + 2 * i} 0 R"))}] /Count {paginas.Count} >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica-Bold /Encoding /WinAnsiEncoding >>",
            $"<< /Title {Cadena(titulo)} /Producer (Pelvelix) >>",
        };
        for (var i = 0; i < paginas.Count; i++)
        {
            var contenido = new StringBuilder("BT\n14 TL\n50 800 Td\n");
            foreach (var (texto, negrita) in paginas[i])
            {
                contenido.Append($"/{(negrita ? "F2" : "F1")} 10 Tf\n{Cadena(texto)} Tj\nT*\n");
            }
            contenido.Append($"/F1 8 Tf\n0 -{(porPagina - paginas[i].Length) * 14 + 14} Td\n{Cadena($"Página {i + 1} de {paginas.Count}")} Tj\nET");
            objetos.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R /F2 4 0 R >> >> /Contents {7 + 2 * i} 0 R >>");
            var flujo = contenido.ToString();
            objetos.Add($"<< /Length {Encoding.Latin1.GetByteCount(flujo)} >>\nstream\n{flujo}\nendstream");
        }

        var pdf = new StringBuilder("%PDF-1.4\n");
        var posiciones = new List<int>();
        for (var i = 0; i < objetos.Count; i++)
        {
            posiciones.Add(Encoding.Latin1.GetByteCount(pdf.ToString()));
            pdf.Append($"{i + 1} 0 obj\n{objetos[i]}\nendobj\n");
        }
        var xref = Encoding.Latin1.GetByteCount(pdf.ToString());
        pdf.Append($"xref\n0 {objetos.Count + 1}\n0000000000 65535 f \n");
        posiciones.ForEach(p => pdf.Append($"{p:D10} 00000 n \n"));
        pdf.Append($"trailer\n<< /Size {objetos.Count + 1} /Root 1 0 R /Info 5 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.Latin1.GetBytes(pdf.ToString());
    }
}
