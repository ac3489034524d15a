using TalsaVan.Mobile.App.Services.Pelvelix.AltaDesafio;

namespace TalsaVan.Mobile.App.Services.Pelvelix.Usuario
{
    public class RespuestaGenerarCuestionarioDto
    {
        public string IdConsultaVid { get; set; }
        public PreguntaDto Pregunta { get; set; }
        public int TimeOutPregunta { get; set; }
        public bool TodoOk { get; set; }
    }
}
