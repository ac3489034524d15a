/*
 * Reply to ValidarNuevoEmailToken: a Valido flag and an optional Token.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Usuario
{
    public class RespuestaValidarNuevoEmailTokenDto
    {
        public bool Valido { get; set; }
        public string? Token { get; set; }
    }
}
