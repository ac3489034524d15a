/*
 * Reply to submitted answers: whether they passed and whether another attempt is allowed.
 */
using Newtonsoft.Json;

namespace TalsaVan.Mobile.App.Services.Pelvelix.AltaDesafio
{
    public class ResultadoAltaCuestionarioDto
    {
        public bool Valido { get; set; }
        public bool PuedeRepetir { get; set; }
    }
}
