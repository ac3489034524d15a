using CommunityToolkit.Mvvm.Input;

namespace TalsaVan.Mobile.App.ViewModels;

/// <summary>
/// Pantalla de máximo de intentos de validación; ofrece llamar a Atención al Cliente o volver al login.
/// </summary>
public partial class AtencionAlClienteViewModel : AccesoDenegadoViewModel
{
    public AtencionAlClienteViewModel()
    {
        Title = "Atención al Cliente";
    }

    /// <summary>
    /// Dials the number the page shows ("+54 11 5555 0100").
    /// </summary>
    [RelayCommand]
    private async Task Contactar()
    {
        await Launcher.Default.OpenAsync(new Uri("tel:+541155550100"));
    }
}
