/*
 * Request body for RegistrarCelular: the user id, the phone as Area and Numero, and
 * CelularValidado.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Usuario
{
    public class PedidoRegistrarCelularDto
    {
        public int IdUsuario { get; set; }
        public string Area { get; set; }
        public string Numero { get; set; }
        public bool CelularValidado { get; set; }
    }
}
