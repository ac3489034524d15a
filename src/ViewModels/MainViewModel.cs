using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;

namespace TalsaVan.Mobile.App.ViewModels;

/// <summary>
/// Pantalla inicial para usuarios sin sesión: aceptación de términos y acceso al login.
/// </summary>
public partial class MainViewModel : BaseViewModel
{
    /// <summary>
    /// Bound TwoWay to the switch; MainPage fades COMENZAR in and out when it changes, and the
    /// button is enabled only while it is true.
    /// </summary>
    [ObservableProperty]
    private bool terminosAceptados;

    [ObservableProperty]
    private Color colorSwitch;

    public MainViewModel()
    {
        ColorSwitch = App.GetColor("ColorGrisClaro");
    }

    /// <summary>
    /// Runs on the switch's Toggled event, after the binding has already updated TerminosAceptados.
    /// </summary>
    [RelayCommand]
    private void Toggled()
    {
        ColorSwitch = TerminosAceptados ? App.GetColor("ColorBlanco") : App.GetColor("ColorGrisClaro");
    }

    [RelayCommand]
    private async Task LeerTerminosYCondiciones()
    {
        await Launcher.Default.OpenAsync(new Uri("https://www.legales.example/es/legales/terminos-condiciones"));
    }

    [RelayCommand]
    private async Task Continuar()
    {
        await Navegacion.IrALogin();
    }
}
