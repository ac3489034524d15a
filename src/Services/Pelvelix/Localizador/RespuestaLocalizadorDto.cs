/*
 * Search reply: results, each with document, name, activity, province, an optional age and a list
 * of addresses, where each address carries an EsAfip flag.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TalsaVan.Mobile.App.Services.Pelvelix.Localizador
{
    public class RespuestaLocalizadorDto
    {
        /// <summary>
        /// Initialized to an empty list, as Domicilios is below, so JSON that omits the array still
        /// gives an empty list rather than null. An explicit JSON null still sets the property to
        /// null.
        /// </summary>
        public List<ResultadoLocalizadorDto> Resultados { get; set; } = new List<ResultadoLocalizadorDto>();
    }

    public class ResultadoLocalizadorDto
    {
        public string Documento { get; set; }
        public string Denominacion { get; set; }
        public int IdActividad { get; set; }
        public string Actividad { get; set; }
        public int IdProvincia { get; set; }
        public string Provincia { get; set; }
        public int? Edad { get; set; }
        public List<DomicilioLocalizadorDto> Domicilios { get; set; } = new List<DomicilioLocalizadorDto>();
    }

    public class DomicilioLocalizadorDto
    {
        public string Direccion { get; set; }
        public int IdProvincia { get; set; }
        public string Provincia { get; set; }
        public bool EsAfip { get; set; }
        public string Localidad { get; set; }
    }
}
