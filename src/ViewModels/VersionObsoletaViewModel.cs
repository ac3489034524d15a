using CommunityToolkit.Mvvm.Input;

namespace TalsaVan.Mobile.App.ViewModels;

/// <summary>
/// Pantalla que se muestra cuando el servicio informa que la versión de la app es obsoleta (HTTP 409).
/// </summary>
public partial class VersionObsoletaViewModel : BaseViewModel
{
    public VersionObsoletaViewModel()
    {
        Title = "Versión Obsoleta";
    }

    /// <summary>
    /// Opens the app's store listing, named by the installed package id.
    /// </summary>
    [RelayCommand]
    private async Task ActualizarApp()
    {
        await Launcher.Default.OpenAsync(new Uri($"https://play.google.com/store/apps/details?id={AppInfo.Current.PackageName}"));
    }
}
