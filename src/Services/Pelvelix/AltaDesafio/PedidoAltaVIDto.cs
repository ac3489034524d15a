/*
 * Personal and contact data sent to start identity verification. Genero is a single char, and the
 * request has no identification id field.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.AltaDesafio
{
    public class PedidoAltaVIDto
    {
        public string Documento { get; set; }
        public string Nombre { get; set; }
        public string Apellido { get; set; }
        public string Email { get; set; }
        public char Genero { get; set; }
        public string Uuid { get; set; }
        public string Numero { get; set; }
        public string CodArea { get; set; }
    }
}
