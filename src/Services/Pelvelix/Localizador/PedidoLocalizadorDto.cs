/*
 * Search filters: document, name, category, age range, birth year, province, address and employer.
 * The numeric filters are nullable, so an unset value stays null instead of 0. EsBusquedaAvanzada
 * is a plain flag set by the caller.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Localizador
{
    public class PedidoLocalizadorDto
    {
        public string Documento { get; set; }
        public string Denominacion { get; set; }
        public string Categoria { get; set; }
        public int? EdadDesde { get; set; }
        public int? EdadHasta { get; set; }
        public int? AnioNacimiento { get; set; }
        public int? Provincia { get; set; }
        public string Localidad { get; set; }
        public string Calle { get; set; }
        public int? Numero { get; set; }
        public string DenominacionEmpleador { get; set; }
        public bool EsBusquedaAvanzada { get; set; }
    }
}
