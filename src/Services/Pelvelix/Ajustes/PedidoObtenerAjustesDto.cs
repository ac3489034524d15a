/*
 * Carries only a device Uuid, as a single-property holder with no logic.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Ajustes
{
    public class PedidoObtenerAjustesDto
    {
        public string Uuid { get; set; }
    }
}
