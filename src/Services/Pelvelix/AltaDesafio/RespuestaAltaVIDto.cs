/*
 * Reply to AltaVI: IdIdentificador, flags for an existing or blocked account, validity and device
 * validity, and which checks are available (DNI procedure number, DNI scan, questionnaire).
 */
using Newtonsoft.Json;

namespace TalsaVan.Mobile.App.Services.Pelvelix.AltaDesafio
{
    public class RespuestaAltaVIDto
    {
        public int IdIdentificador { get; set; }
        public bool ExisteEnTalsaVan { get; set; }
        public bool Bloqueado { get; set; }
        public bool Valido { get; set; }
        public bool NroTramiteDniDisponible { get; set; }
        public bool EscaneoDniDisponible { get; set; }
        public bool CuestionarioDisponible { get; set; }
        public bool DispositivoValido { get; set; }
    }
}
