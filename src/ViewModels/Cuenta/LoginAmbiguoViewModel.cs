using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Models.Cuenta;
using TalsaVan.Mobile.App.Utils.Helpers;
using TalsaVan.Mobile.App.Views.Cuenta;

namespace TalsaVan.Mobile.App.ViewModels.Cuenta;

/// <summary>
/// Elección de la cuenta cuando un mismo documento tiene varios usuarios.
/// </summary>
[QueryProperty(nameof(DatosUsuarioAmbiguo), nameof(DatosUsuarioAmbiguo))]
public partial class LoginAmbiguoViewModel : BaseViewModel
{
    [ObservableProperty]
    private DatosUsuarioAmbiguoDto datosUsuarioAmbiguo;

    /// <summary>
    /// One item per account, in the same order as DatosUsuarioAmbiguo.Usuarios, so an item's index
    /// finds its account.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<UsuarioAmbiguo> usuarios;

    public LoginAmbiguoViewModel()
    {
        Title = "Iniciar Sesión";
    }

    partial void OnDatosUsuarioAmbiguoChanged(DatosUsuarioAmbiguoDto value)
    {
        Usuarios = new ObservableCollection<UsuarioAmbiguo>(value.Usuarios.Select(u => new UsuarioAmbiguo(u)));
    }

    [RelayCommand]
    private void SeleccionarUsuario(UsuarioAmbiguo usuario)
    {
        foreach (var u in Usuarios)
        {
            u.Seleccionada = false;
        }

        usuario.Seleccionada = true;
    }

    /// <summary>
    /// Continues to the key step with the chosen account, as LoginViewModel does for a single one.
    /// </summary>
    [RelayCommand]
    private async Task Login()
    {
        var seleccionado = Usuarios?.FirstOrDefault(u => u.Seleccionada);
        if (seleccionado == null)
        {
            await DisplayHelper.DisplayAlert("Seleccioná tu documento");
            return;
        }

        var datosUsuario = DatosUsuarioAmbiguo.Usuarios[Usuarios.IndexOf(seleccionado)];

        await Navegacion.IrAPagina<LoginClavePage>(Navegacion.ArmarParametros(datosUsuario, new DatosLoginDto(datosUsuario.Documento)));
    }
}
