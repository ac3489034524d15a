/*
 * Takes a new key typed twice, checks it, stores it in Alta, creates the user and then opens the
 * report. CrearClave validates before setting IsBusy, so a rejected key never shows the busy
 * state, while the finally block still clears it on every path. A lost connection shows that
 * exception's own message; any other failure shows a generic one.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Services.Dispositivo;
using TalsaVan.Mobile.App.Services.Pelvelix.Usuario;
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;

namespace TalsaVan.Mobile.App.ViewModels.Cuenta;

/// <summary>
/// Último paso del alta para quien no existe en UR: crea la clave y el usuario.
/// </summary>
public partial class GeneracionClaveViewModel : AltaViewModel
{
    private UsuarioService usuarioService;
    private DispositivoService dispositivoService;

    [ObservableProperty]
    private string clave;

    [ObservableProperty]
    private string claveRepetida;

    [ObservableProperty]
    private string claveMensajeError;

    [ObservableProperty]
    private string claveRepetidaMensajeError;

    public GeneracionClaveViewModel(UsuarioService usuarioService, DispositivoService dispositivoService)
    {
        this.usuarioService = usuarioService;
        this.dispositivoService = dispositivoService;
    }

    [RelayCommand]
    private async Task CrearClave()
    {
        try
        {
            if (!ValidarClave())
            {
                return;
            }

            IsBusy = true;
            // CrearUsuario sends Alta.Clave as the new user's key.
            Alta.Clave = Clave;
            await CuentaHelper.CrearUsuario(Alta, usuarioService, dispositivoService);
            // Navigation happens only after CrearUsuario completes; if it throws, the user stays
            // on this page and sees an alert.
            await Navegacion.IrAInforme();
        }
        catch (SinInternetException ex)
        {
            await DisplayHelper.DisplayAlert(ex);
        }
        catch (Exception)
        {
            await DisplayHelper.DisplayAlert("Ocurrió un inconveniente en la creación del usuario.\n" +
                                             "Por favor, intentá más tarde.");
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Same rules as RecuperarClaveGenerarNuevaViewModel: empty, then format, then match; only the
    /// first failing rule is shown.
    /// </summary>
    private bool ValidarClave()
    {
        // Both messages are cleared on each try, so an error the user has since fixed does not
        // linger.
        ClaveMensajeError = string.Empty;
        ClaveRepetidaMensajeError = string.Empty;

        if (string.IsNullOrWhiteSpace(Clave))
        {
            ClaveMensajeError = "Ingresá tu clave";
            return false;
        }

        // The format check relies on Normalizaciones.regexAlfaNumericos, and the message states 8
        // to 12 alphanumeric characters.
        if (!Normalizaciones.regexAlfaNumericos.IsMatch(Clave))
        {
            ClaveMensajeError = "Debe ser alfanumérica de 8 a 12 dígitos";
            return false;
        }

        // string.Equals is ordinal and case-sensitive, so "Abc12345" and "abc12345" do not match,
        // and a null ClaveRepetida fails here.
        if (!Clave.Equals(ClaveRepetida))
        {
            ClaveRepetidaMensajeError = "Las claves ingresadas no coinciden";
            return false;
        }

        return true;
    }
}
