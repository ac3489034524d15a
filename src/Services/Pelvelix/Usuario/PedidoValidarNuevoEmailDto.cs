/*
 * Request body for ValidarNuevoEmail, sending identity fields, the Email and the TokenCorto flag.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Usuario
{
    public class PedidoValidarNuevoEmailDto
    {
        public string Documento { get; set; }
        public string Nombre { get; set; }
        public string Apellido { get; set; }
        public string Email { get; set; }
        public bool TokenCorto { get; set; }
    }
}
