using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;

namespace TalsaVan.Mobile.App.ViewModels;

/// <summary>
/// Pantallas de acceso denegado (límite de usuarios por dispositivo) y base de las que vuelven al login.
/// </summary>
public partial class AccesoDenegadoViewModel : BaseViewModel
{
    public AccesoDenegadoViewModel()
    {
        Title = "Iniciar Sesión";
    }

    /// <summary>
    /// Vuelve al login. IrALogin records the current page as LastPage, so LoginPage keeps the typed
    /// document when coming back from LimiteUsuariosPage or AtencionAlClientePage.
    /// </summary>
    [RelayCommand]
    internal virtual async Task Volver()
    {
        await Navegacion.IrALogin();
    }
}
