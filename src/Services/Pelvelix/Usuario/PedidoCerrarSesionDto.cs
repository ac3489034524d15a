/*
 * Request body for CerrarSesion, identifying the device by Uuid.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Usuario
{
    public class PedidoCerrarSesionDto
    {
        public string Uuid { get; set; }
    }
}
