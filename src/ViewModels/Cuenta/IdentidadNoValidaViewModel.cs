using CommunityToolkit.Mvvm.ComponentModel;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Models.Cuenta;
using TalsaVan.Mobile.App.Views.Cuenta;

namespace TalsaVan.Mobile.App.ViewModels.Cuenta;

/// <summary>
/// Resultado de un desafío de identidad fallido en el alta: se puede volver a intentar mientras
/// quede un desafío (DNI o cuestionario); si no, el usuario no puede crearse.
/// </summary>
public partial class IdentidadNoValidaViewModel : AltaViewModel
{
    [ObservableProperty]
    private bool identidadNoValidada;

    [ObservableProperty]
    private bool usuarioNoCreado;

    public IdentidadNoValidaViewModel()
    {
        AltaChanged += OnAltaChanged;
    }

    private void OnAltaChanged(object? sender, Alta value)
    {
        IdentidadNoValidada = value.PuedeRealizarDni || value.PuedeRealizarCuestionario;
        UsuarioNoCreado = !IdentidadNoValidada;
    }

    /// <summary>
    /// With no challenge left the sign-up ends at login. Otherwise it goes back to retry; the scan
    /// page cannot scan again, so from there it returns to a new procedure-number page, which offers
    /// what is left.
    /// </summary>
    internal override async Task VolverAtras()
    {
        if (UsuarioNoCreado)
        {
            await Navegacion.VolverHasta<LoginPage>();
            return;
        }

        if (Navegacion.LastPage is DesafioEscaneoDniPage)
        {
            await Navegacion.VolverHasta<DesafioNroTramiteDniPage>(Navegacion.ArmarParametros(Alta));
            return;
        }

        await base.VolverAtras();
    }
}
