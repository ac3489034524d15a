/*
 * Name save reply; Valido reports the outcome.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.MiCuenta
{
    public class RespuestaMiCuentaNombreDto
    {
        public bool Valido { get; set; }
    }
}
