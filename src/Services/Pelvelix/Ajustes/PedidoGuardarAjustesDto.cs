/*
 * Pairs a device Uuid with a flag for receiving notifications; no logic.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Ajustes
{
    public class PedidoGuardarAjustesDto
    {
        public string Uuid { get; set; }
        public bool RecibeNotificaciones { get; set; }
    }
}
