/*
 * Wraps a list of locator results together with the searched document and name, and picks a
 * message from the size of the list.
 */
using System.Collections.Generic;

namespace TalsaVan.Mobile.App.Models.Localizador;

public class DatosResultadoLocalizadorDto
{
    #region Propiedades

    public IList<ResultadoLocalizador> Resultados { get; set; }
    public string Documento { get; set; }
    public string Denominacion { get; set; }

    /// <summary>
    /// True only when the count is strictly greater than Constantes.MaxResultadoLocalizador;
    /// reaching the limit exactly gives false. Resultados must be set before this is read.
    /// </summary>
    public bool HayMasResultados { get => Resultados.Count > Constantes.MaxResultadoLocalizador; }
    public string Mensaje
    {
        get
        {
            if (!HayMasResultados)
                return "Seleccioná a quién querés consultar";

            return string.Format("Se han encontrado más de {0} resultados. \nPor favor acotá tu búsqueda.", Constantes.MaxResultadoLocalizador);
        }
    }

    #endregion
}
