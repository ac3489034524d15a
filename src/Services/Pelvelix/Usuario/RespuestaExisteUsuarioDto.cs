/*
 * Reply to ExisteUsuario. DatosUsuarios is not pre-initialized, so it stays null whenever the
 * payload omits it.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Usuario
{
    public class RespuestaExisteUsuarioDto
    {
        public bool Existe { get; set; }
        public IList<RespuestaDatosUsuariosDto> DatosUsuarios { get; set; }
        public bool Bloqueado { get; set; }
        public bool DispositivoValido { get; set; }
    }
}
