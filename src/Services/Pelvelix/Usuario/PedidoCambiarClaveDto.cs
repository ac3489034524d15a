/*
 * Request body for GuardarClave, posted under perfil with both ClaveActual and ClaveNueva.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Usuario
{
    public class PedidoCambiarClaveDto
    {
        public string ClaveActual { get; set; }
        public string ClaveNueva { get; set; }
        public bool EsCuentaProveedor { get; set; }
    }
}
