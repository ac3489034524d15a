/*
 * Holds advanced search criteria: a document, a name, a category value and text pair, an optional
 * age range or birth year, a province, a locality and an employer. A null int leaves that filter
 * unset.
 */
using TalsaVan.Mobile.App.Models.Shared;

namespace TalsaVan.Mobile.App.Models.Localizador;

public class CategoriaDto
{
    public string Value { get; set; }
    public string Texto { get; set; }
}

public class DatosBusquedaAvanzada
{
    #region Propiedades

    public string Documento { get; set; }
    public string Denominacion { get; set; }

    public CategoriaDto Categoria { get; set; }
    public int? EdadDesde { get; set; }
    public int? EdadHasta { get; set; }
    public int? AnioNacimiento { get; set; }

    public ProvinciaDto Provincia { get; set; }
    public string Localidad { get; set; }

    public string Empleador { get; set; }

    #endregion
}
