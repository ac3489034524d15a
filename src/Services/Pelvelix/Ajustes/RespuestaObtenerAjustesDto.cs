/*
 * Carries one flag telling whether notifications are received; no logic.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Ajustes
{
    public class RespuestaObtenerAjustesDto
    {
        public bool RecibeNotificaciones { get; set; }
    }
}
