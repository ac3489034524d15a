using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Models.Cuenta;
using TalsaVan.Mobile.App.Views.Cuenta;

namespace TalsaVan.Mobile.App.ViewModels.Cuenta;

/// <summary>
/// Base de las pantallas de recuperación de clave; también es el view model de
/// RecuperarClaveCelularValidadoPage. Recibe los datos del flujo bajo la clave "RecuperarClaveDatos".
/// </summary>
[QueryProperty(nameof(Datos), "RecuperarClaveDatos")]
public partial class RecuperarClaveViewModel : BaseViewModel
{
    [ObservableProperty]
    private RecuperarClaveDatosDto datos;

    /// <summary>
    /// Fires after every Datos change, so subclasses react to the value from navigation.
    /// </summary>
    public EventHandler<RecuperarClaveDatosDto>? DatosChanged;

    public RecuperarClaveViewModel()
    {
        Title = "Recuperar Cuenta";
    }

    partial void OnDatosChanged(RecuperarClaveDatosDto value)
    {
        DatosChanged?.Invoke(this, value);
    }

    /// <summary>
    /// Vuelve atrás en la navegación.
    /// </summary>
    [RelayCommand]
    internal virtual async Task VolverAtras()
    {
        await Navegacion.VolverAtras();
    }

    /// <summary>
    /// Vuelve a la página de inicio de la recuperación, donde se elige el medio.
    /// </summary>
    [RelayCommand]
    protected async Task VolverAlInicio()
    {
        await Navegacion.VolverHasta<RecuperarClaveInicioPage>();
    }

    /// <summary>
    /// Vuelve a la página de login.
    /// </summary>
    [RelayCommand]
    protected async Task VolverALogin()
    {
        await Navegacion.VolverHasta<LoginPage>();
    }

    /// <summary>
    /// Va a la página de nueva clave con los mismos datos.
    /// </summary>
    [RelayCommand]
    protected async Task GenerarNuevaClave()
    {
        await Navegacion.IrAPagina<RecuperarClaveGenerarNuevaPage>(Navegacion.ArmarParametros(Datos));
    }
}
