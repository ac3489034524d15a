using System.Diagnostics.CodeAnalysis;
using TalsaVan.Mobile.App.Services.Pelvelix.AltaDesafio;

namespace TalsaVan.Mobile.App.Services.Pelvelix.Usuario;

/// <summary>
/// Carries the first question of the identity questionnaire, packed into the next screen's
/// ConsultaVid.
/// </summary>
[ExcludeFromCodeCoverage]
public class RespuestaGenerarCuestionarioDto : RespuestaBaseDto
{
    /// <summary>
    /// Pregunta.
    /// </summary>
    public PreguntaDto Pregunta { get; set; }

    /// <summary>
    /// Id de la consulta.
    /// </summary>
    public string IdConsultaVid { get; set; }

    /// <summary>
    /// Tiempo en timeout en segundos.
    /// </summary>
    public int TimeOutPregunta { get; set; }
}
