/*
 * Two-level catalog of document categories. Each category has a description and a detail text and
 * holds a list of types. Integer Id fields key both the categories and the types.
 */
using System.Collections.Generic;

namespace TalsaVan.Mobile.App.Services.Pelvelix.Documentacion
{
    public class RespuestaTiposDocumentacionDto
    {
        public IList<CategoriaDocumentacionDto> Categorias { get; set; }
    }

    public class CategoriaDocumentacionDto
    {
        public int Id { get; set; }
        public string Descripcion { get; set; }
        public string Detalle { get; set; }
        public IList<TipoDocumentacionDto> Tipos { get; set; }
    }

    public class TipoDocumentacionDto
    {
        public int Id { get; set; }
        public string Descripcion { get; set; }
    }
}
