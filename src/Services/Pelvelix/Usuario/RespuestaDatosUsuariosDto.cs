/*
 * One user record inside RespuestaExisteUsuarioDto.DatosUsuarios.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Usuario
{
    public class RespuestaDatosUsuariosDto
    {
        public int IdUsuario { get; set; }
        public string Documento { get; set; }
        public string Nombre { get; set; }
        public string Apellido { get; set; }
        /// <summary>
        /// RazonSocial, CodArea and Numero are declared nullable, so readers must expect them
        /// missing.
        /// </summary>
        public string? RazonSocial { get; set; }
        public string Email { get; set; }
        public string? CodArea { get; set; }
        public string? Numero { get; set; }
        public bool CelularValidado { get; set; }
        public bool EmailPermitido { get; set; }
    }
}
