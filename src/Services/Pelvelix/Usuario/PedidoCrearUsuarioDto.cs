/*
 * Request body for CrearUsuario. Clave and TokenNotificacion are declared nullable, so either may
 * be sent as JSON null.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Usuario
{
    public class PedidoCrearUsuarioDto
    {
        public int IdIdentificacion { get; set; }
        public string? Clave { get; set; }
#pragma warning disable CS8632
        public string? TokenNotificacion { get; set; }
#pragma warning restore CS8632
    }
}
