using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Models.Cuenta;
using TalsaVan.Mobile.App.Views.Cuenta;

namespace TalsaVan.Mobile.App.ViewModels.Cuenta;

[QueryProperty(nameof(Alta), nameof(Alta))]
public partial class AltaViewModel : BaseViewModel
{
    [ObservableProperty] private Alta alta;

    /// <summary>
    /// Public delegate field, so subclasses can subscribe in their constructors; it fires after
    /// every Alta change, null included.
    /// </summary>
    public EventHandler<Alta>? AltaChanged;

    public AltaViewModel()
    {
        Title = "Nuevo Usuario";
    }

    /// <summary>
    /// Generated hook for the Alta property; it re-raises the change through AltaChanged so derived
    /// view models react to the value from navigation.
    /// </summary>
    partial void OnAltaChanged(Alta value)
    {
        AltaChanged?.Invoke(this, value);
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
    /// Vuelve a la página de login.
    /// </summary>
    [RelayCommand]
    private async Task VolverALogin()
    {
        await Navegacion.VolverHasta<LoginPage>();
    }

    /// <summary>
    /// Vuelve a la página DesafioEmailPage.
    /// Esto lo uso cuando viene del boton Atras en la página AltaDesafioPage.
    /// Se vuelve a hacer el armado de lo mismo que se hizo en IrAAltaDesafio.
    /// </summary>
    [RelayCommand]
    private async Task VolverAEmail()
    {
        // Parameters are rebuilt from the current Alta so the e-mail page gets the same data it
        // got on the forward trip.
        await Navegacion.VolverHasta<DesafioEmailPage>(Navegacion.ArmarParametros(Alta));
    }

    /// <summary>
    /// Continua a la página AltaDesafioPage.
    /// Acá chequeo cual página es la actual y segun eso, le cambio el estado al Alta y navego a la página.
    /// </summary>
    [RelayCommand]
    private async Task ContinuarAlta()
    {
        // The next state depends on the page currently shown; on any other page this command does
        // nothing.
        if (Shell.Current.CurrentPage is ExplicacionDesafiosPage)
        {
            Alta.Estado = EstadoAlta.Email;
            await Navegacion.IrAAltaDesafio();
        }
        else if (Shell.Current.CurrentPage is DesafioEmailCorporativoPage)
        {
            Alta.Estado = EstadoAlta.Celular;
            await Navegacion.IrAAltaDesafio();
        }
    }
}
