/*
 * Deserialized reply to EnviarReclamo, holding IdReclamo from the server.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Reclamos
{
    public class RespuestaReclamoDto
    {
        public int IdReclamo { get; set; }
    }
}
