/*
 * Questionnaire reply: a list of questions, each with text, a number and answer options, plus one
 * TimeOutPregunta value. An option's IdOpcion is the same kind of id that RespuestaDto carries
 * back.
 */
using System.Collections.Generic;

namespace TalsaVan.Mobile.App.Services.Pelvelix.AltaDesafio
{
    public class RespuestaCuestionarioDto
    {
        public IList<PreguntaDto> Preguntas { get; set; }
        public int TimeOutPregunta { get; set; }
    }

    public class PreguntaDto
    {
        public string Texto { get; set; }
        public int Numero { get; set; }
        public IList<OpcionDto> Opciones { get; set; }
    }

    public class OpcionDto
    {
        public int IdOpcion { get; set; }
        public string Texto { get; set; }
    }
}
