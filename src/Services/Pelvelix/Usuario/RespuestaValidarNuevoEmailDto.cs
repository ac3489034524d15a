/*
 * Reply to ValidarNuevoEmail. IdConsultaVid is nullable and may be absent, alongside three flags.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Usuario
{
    public class RespuestaValidarNuevoEmailDto
    {
        public bool EmailPermitido { get; set; }
        public bool ExisteEnTalsaVan { get; set; }
        public string? IdConsultaVid { get; set; }
        public bool Enviado { get; set; }
    }
}
