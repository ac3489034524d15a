/*
 * Reply to ValidarCuestionarioVid, reduced to EsCuestionarioValido.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Usuario
{
    public class RespuestaValidarCuestionarioDto
    {
        public bool EsCuestionarioValido { get; set; }
    }
}
