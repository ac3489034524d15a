/*
 * Request body for ValidarTokenVid, tying the token check to an IdConsultaVid.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Usuario
{
    public class PedidoValidacionVidDto
    {
        public string IdConsultaVid { get; set; }
#pragma warning disable CS8632
        public string? TokenEmail { get; set; }
        public string? TokenCelular { get; set; }
#pragma warning restore CS8632

        /// <summary>
        /// Both tokens start null, and Newtonsoft writes an unset one as JSON null by default.
        /// </summary>
        public PedidoValidacionVidDto()
        {
            TokenEmail = null;
            TokenCelular = null;
        }
    }
}
