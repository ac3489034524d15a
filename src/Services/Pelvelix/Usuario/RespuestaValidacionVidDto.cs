/*
 * Reply to ValidarTokenVid, reduced to EsTokenValido.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Usuario
{
    public class RespuestaValidacionVidDto
    {
        public bool EsTokenValido { get; set; }
    }
}
