/*
 * Handles entry of a replacement email after the previous one was rejected. The address is checked
 * locally and then sent to the user service. Depending on the answer, the user goes back to the
 * rejection screen, is warned that the address is taken, or moves on to the code screen with the
 * updated data. Once a rejection has been shown from here, the back action switches from a plain
 * step back to the base behaviour.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Models.Cuenta;
using TalsaVan.Mobile.App.Services.Pelvelix.Usuario;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;
using TalsaVan.Mobile.App.Views.Cuenta;

namespace TalsaVan.Mobile.App.ViewModels.Cuenta;

public partial class EditarEmailNoValidoViewModel : EmailNoValidoViewModel
{
    private readonly UsuarioService usuarioService;

    #region VARIABLES
    [ObservableProperty]
    private string email;

    [ObservableProperty]
    private string mensajeError;

    /// <summary>
    /// This is set only after a rejection reopens the rejection screen, and it chooses which back
    /// behaviour Volver uses.
    /// </summary>
    private bool volverALogin;
    #endregion

    public EditarEmailNoValidoViewModel(UsuarioService usuarioService) 
    {
        this.usuarioService = usuarioService;

        volverALogin = false;

        DatosChanged += OnDatosChanged;
    }

    #region EVENTOS
    private void OnDatosChanged(object sender, DatosEmailNoValidoDto value)
    {
        // The rule is the same as in the base: only the password recovery flow counts as recovery.
        EsRecuperoClave = value.Navegacion == FlujoNavegacion.RecuperoClave;
    }
    #endregion

    internal override async Task Volver()
    {
        if (volverALogin)
        {
            await base.Volver();

            return;
        }

        // Before any rejection, back just returns to the previous page.
        await Navegacion.VolverAtras();
    }

    #region COMANDOS
    [RelayCommand]
    private async Task IngresarNuevoEmail()
    {
        try
        {
            // Validation failures only set MensajeError and return without calling the service.
            if (!EsEmailValido())
            {
                return;
            }

            IsBusy = true;

            // TokenCorto asks for the short code outside recovery, matching the three-digit entry
            // on the token screen.
            var pedido = new PedidoValidarNuevoEmailDto
            {
                Documento = DatosEmailNoValido.Documento,
                Email = Email,
                Nombre = DatosEmailNoValido.Nombre,
                Apellido = DatosEmailNoValido.Apellido,
                TokenCorto = !EsRecuperoClave
            };

            var respuesta = await usuarioService.ValidarNuevoEmail(pedido);

            // A rejected email reopens the rejection screen, which shows the address just rejected, and
            // from then on back from here follows the base behaviour.
            if (!respuesta.EmailPermitido)
            {
                DatosEmailNoValido.Email = Email;

                await Navegacion.IrAPagina<EmailNoValidoPage>(
                    Navegacion.ArmarParametros(DatosEmailNoValido));

                volverALogin = true;

                return;
            }

            // An address already in use leaves the user on this screen to try another one.
            if (respuesta.ExisteEnTalsaVan)
            {
                await DisplayHelper.DisplayAlert("Este email ya esta siendo usado en Mi Pelvelix");

                return;
            }

            // IdConsultaVid is stored only after the server accepts the email, since the token
            // screen sends IdConsultaVid and Email in its request.
            DatosEmailNoValido.IdConsultaVid = respuesta.IdConsultaVid;
            DatosEmailNoValido.Email = Email;

            await Navegacion.IrAPagina<EditarEmailNoValidoTokenPage>(
                Navegacion.ArmarParametros(DatosEmailNoValido));
        }
        catch (SinInternetException se)
        {
            await DisplayHelper.DisplayAlert(se);

            return;
        }
        catch
        {
            await DisplayHelper.DisplayAlert(
                "No se envió el email", "No fue posible enviar el email.\nPor favor, intentá nuevamente más tarde.");

            return;
        }
        finally
        {
            // This also runs after validation failures, where IsBusy was never raised.
            IsBusy = false;
        }
    }
    #endregion

    #region FUNCIONES
    /// <summary>
    /// The checks run in order and stop at the first failure: empty, same as the rejected address,
    /// then format. Each failure sets its own message.
    /// </summary>
    private bool EsEmailValido()
    {
        if (string.IsNullOrWhiteSpace(Email))
        {
            MensajeError = "Debe completar el campo email";

            return false;
        }
        else if (Email.Equals(DatosEmailNoValido.Email, StringComparison.InvariantCultureIgnoreCase))
        {
            MensajeError = "El email ingresado no debe ser el mismo que el anterior";

            return false;
        }
        else if (!EmailHelper.ValidarEmail(Email))
        {
            MensajeError = "El correo electrónico es inválido";

            return false;
        }

        MensajeError = string.Empty;
        return true;
    }
    #endregion
}
