/*
 * Lets the user set a new password at the end of the recovery flow. GenerarClave first checks both
 * entries locally through ValidarClave, then sends the new password for Datos.IdUsuario to
 * UsuarioService. On success it stores the password in Datos, marks the result as successful and
 * opens the result page. Rejections appear as field messages and other failures as alerts.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Services.Pelvelix.Usuario;
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;

namespace TalsaVan.Mobile.App.ViewModels.Cuenta;

public partial class RecuperarClaveGenerarNuevaViewModel : RecuperarClaveViewModel
{
    UsuarioService usuarioService;

    [ObservableProperty]
    string claveNueva;

    [ObservableProperty]
    string claveRepetida;

    [ObservableProperty]
    string claveMensajeError;

    [ObservableProperty]
    string claveRepetidaMensajeError;

    public RecuperarClaveGenerarNuevaViewModel(UsuarioService usuarioService)
    {
        this.usuarioService = usuarioService;
    }

    [RelayCommand]
    async Task GenerarClave()
    {
        try
        {
            if (!ValidarClave())
            {
                return;
            }

            var pedido = new PedidoActualizarClaveDto()
            {
                IdUsuario = Datos.IdUsuario,
                ClaveNueva = ClaveNueva
            };

            var respuesta = await usuarioService.ActualizarClave(pedido);
            // The service can still reject the format after the local check; the message appears
            // under the field and the user stays on the page.
            if (!respuesta.EsClaveNuevaValida)
            {
                ClaveMensajeError = "Debe ser alfanumérica de 8 a 12 dígitos";
                return;
            }
            if (!respuesta.ActualizoClave)
            {
                // Thrown so the general handler shows the retry alert.
                throw new Exception("No se pudo actualizar la clave");
            }

            Datos.NuevaClave = ClaveNueva;
            Datos.ResultadoExitoso = true;
            await Navegacion.IrAClaveResultado(Datos);
        }
        catch (SinInternetException e)
        {
            await DisplayHelper.DisplayAlert(e);
        }
        catch (Exception e)
        {
            await DisplayHelper.DisplayAlert("No fue posible modificar la clave.\nPor favor, intentá más tarde.");
        }
        finally
        {
            IsBusy = false;
        }
    }

    bool ValidarClave()
    {
        // Both messages are cleared first so errors from a previous attempt disappear; the checks
        // then run in order and only the first failure is reported.
        ClaveMensajeError = string.Empty;
        ClaveRepetidaMensajeError = string.Empty;

        if (string.IsNullOrWhiteSpace(ClaveNueva))
        {
            ClaveMensajeError = "Ingresá tu clave nueva";
            return false;
        }

        if (!Normalizaciones.regexAlfaNumericos.IsMatch(ClaveNueva))
        {
            ClaveMensajeError = "Debe ser alfanumérica de 8 a 12 dígitos";
            return false;
        }

        // A null ClaveRepetida never equals the non-empty ClaveNueva, so an empty confirmation
        // also counts as a mismatch.
        if (!ClaveNueva.Equals(ClaveRepetida))
        {
            ClaveRepetidaMensajeError = "Las claves ingresadas no coinciden";
            return false;
        }

        return true;
    }
}
