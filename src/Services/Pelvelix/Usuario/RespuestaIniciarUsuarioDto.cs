/*
 * Reply to Iniciar, with profile fields, counters and the CelularValidado flag.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Usuario
{
    public class RespuestaIniciarUsuarioDto
    {
        public string Nombre { get; set; }
        public string Apellido { get; set; }
        public string Documento { get; set; }
        public string Dni { get; set; }
        /// <summary>
        /// Email, Celular and Area are nullable. CantidadNotificacionesNoLeidas and Creditos stay 0
        /// when absent.
        /// </summary>
        public string? Email { get; set; }
        public string? Celular { get; set; }
        public string? Area { get; set; }
        public int CantidadNotificacionesNoLeidas { get; set; }
        public int Creditos { get; set; }
        public bool CelularValidado { get; set; }
    }
}
