/*
 * Request body for ExisteUsuario, pairing a Documento with the device UUID.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Usuario
{
    public class PedidoExisteUsuarioDto
    {
        public string Documento { get; set; }
        public string DispositivoUUID { get; set; }
    }
}
