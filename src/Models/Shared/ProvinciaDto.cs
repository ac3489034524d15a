/*
 * Carries a province's numeric identifier and its description text, with no logic.
 */
namespace TalsaVan.Mobile.App.Models.Shared
{
    public class ProvinciaDto
    {
        public int IdProvincia { get; set; }
        public string Descripcion { get; set; }
    }    
}
