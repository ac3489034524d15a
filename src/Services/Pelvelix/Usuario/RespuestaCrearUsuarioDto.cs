/*
 * Reply to CrearUsuario. Usuario and Token are nullable, and CredencialesInvalidas and Invitado
 * are flags.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Usuario
{
    public class RespuestaCrearUsuarioDto
    {
#pragma warning disable CS8632
        public string? Usuario { get; set; }
        public string? Token { get; set; }
#pragma warning restore CS8632
        public bool CredencialesInvalidas { get; set; }
        public bool Invitado { get; set; }
    }
}
