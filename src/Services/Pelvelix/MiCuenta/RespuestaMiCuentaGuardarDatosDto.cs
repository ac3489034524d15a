/*
 * Profile save reply carrying only a TokenUR string.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.MiCuenta
{
    public class RespuestaMiCuentaGuardarDatosDto
    {
        public string TokenUR { get; set; }
    }
}
