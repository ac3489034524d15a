/*
 * Request carrying questionnaire answers: each RespuestaDto pairs a question id with the chosen
 * option id, all under one IdIdentificacion.
 */
using System.Collections.Generic;

namespace TalsaVan.Mobile.App.Services.Pelvelix.AltaDesafio
{
    public class PedidoAltaCuestionarioDto
    {
        public int IdIdentificacion { get; set; }
        public IList<RespuestaDto> Respuestas { get; set; }
    }

    public class RespuestaDto
    {
        public int IdPregunta { get; set; }
        public int IdOpcion { get; set; }
    }
}
