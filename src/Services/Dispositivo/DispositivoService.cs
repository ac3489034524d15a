/*
 * Collects device identity and app version once, in the constructor, into settable properties. The
 * identifier comes from Android's secure settings and the rest from MAUI DeviceInfo and AppInfo.
 * Only TokenNotificacion is read live, from preferences, on each access.
 */
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Utils.Helpers;

namespace TalsaVan.Mobile.App.Services.Dispositivo;
/// <summary>
/// Clase de servicio de Dispositivo.
/// </summary>
public class DispositivoService : IDispositivo
{
    /// <summary>
    /// Devuelve el identificador unico del equipo.
    /// </summary>
    /// <returns></returns>
    public string GetDeviceID()
    {
        // Reads Settings.Secure.AndroidId through the application context's content resolver,
        // using Android types directly.
        return Android.Provider.Settings.Secure.GetString(Android.App.Application.Context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
    }


    /// <summary>
    /// Constructor de la clase DispositivoService.
    /// </summary>
    public DispositivoService()
    {
        // The values are captured once here, so later device changes show up only if the
        // properties are reassigned.
        this.Uuid = this.GetDeviceID();
        this.Nombre = Microsoft.Maui.Devices.DeviceInfo.Current.Name;
        this.Modelo = Microsoft.Maui.Devices.DeviceInfo.Current.Model;
        this.Fabricante = Microsoft.Maui.Devices.DeviceInfo.Current.Manufacturer;
        this.VersionSO = Microsoft.Maui.Devices.DeviceInfo.Current.VersionString;
        this.Plataforma = Microsoft.Maui.Devices.DeviceInfo.Current.Platform.ToString();
        this.Tipo = Microsoft.Maui.Devices.DeviceInfo.Current.Idiom.ToString();
        // On Android the app's version string is reported; on any other platform its build string
        // is reported.
        this.VersionApp = Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.Android
            ? Microsoft.Maui.ApplicationModel.AppInfo.Current.VersionString
            : Microsoft.Maui.ApplicationModel.AppInfo.Current.BuildString;
        this.EsDispositivoFisico = Microsoft.Maui.Devices.DeviceInfo.Current.DeviceType == Microsoft.Maui.Devices.DeviceType.Physical;
    }

    public string Uuid { get; set; }
    public string Nombre { get; set; }
    public string Modelo { get; set; }
    public string Fabricante { get; set; }
    public string VersionSO { get; set; }
    public string Plataforma { get; set; }
    public string Tipo { get; set; }
    public string VersionApp { get; set; }
    public bool EsDispositivoFisico { get; set; }
    public string TokenNotificacion
    {
        get
        {
            if (!PreferenciasHelper.Existe(Constantes.ClaveTokenNotificacion))
            {
                // This text is returned whenever no token is saved under ClaveTokenNotificacion.
                // The check only looks for the key's absence, not at the device type.
                return "N/A - Emulador";
            }

            return PreferenciasHelper.Traer<string>(Constantes.ClaveTokenNotificacion);
        }
    }
}
