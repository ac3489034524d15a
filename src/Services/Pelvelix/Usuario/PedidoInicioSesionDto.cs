/*
 * Request body for IniciarSesion, carrying Usuario and Clave.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Usuario
{
    public class PedidoInicioSesionDto
    {
        public string Usuario { get; set; }
        public string Clave { get; set; }
    }
}
