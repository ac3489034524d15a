/*
 * Reply to IniciarSesion: the Token, name fields, a nullable Email and two flags.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Usuario
{
    public class RespuestaInicioSesionDto
    {
        public string Token { get; set; }
        public string Nombre { get; set; }
        public string Apellido { get; set; }
        public string? Email { get; set; }
        public bool DebeValidar { get; set; }
        public bool EmailPermitido { get; set; }
    }
}
