/*
 * Adds a single boolean, EsCorrectoPreguntaVid, to the common base response.
 */
using System.Diagnostics.CodeAnalysis;

namespace TalsaVan.Mobile.App.Services.Pelvelix.Usuario;

[ExcludeFromCodeCoverage]
public class RespuestaVerificarCuestionarioDto : RespuestaBaseDto
{
    public bool EsCorrectoPreguntaVid { get; set; }
}
