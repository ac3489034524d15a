/*
 * Abstraction that returns a device identifier as a string.
 */
namespace TalsaVan.Mobile.App.Services.Dispositivo
{
    public interface IDispositivo
    {
        string GetDeviceID();
    }
}
