/*
 * Drives the verification-code screen reached after a new email is accepted: the digits are
 * joined, checked for length and sent to the user service with the stored consultation id,
 * document and email. Password recovery uses five digits and continues to the new-password page,
 * while other flows use three digits and open the profile with the returned token.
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

public partial class EditarEmailNoValidoTokenViewModel : EmailNoValidoViewModel
{
    private readonly UsuarioService usuarioService;

    #region VARIABLES
    [ObservableProperty]
    private string codigoPrimerDigito;

    [ObservableProperty]
    private string codigoSegundoDigito;

    [ObservableProperty]
    private string codigoTercerDigito;

    [ObservableProperty]
    private string codigoCuartoDigito;

    [ObservableProperty]
    private string codigoQuintoDigito;

    [ObservableProperty]
    private string mensajeError;

    [ObservableProperty]
    private double espacioCodigo;
    #endregion

    public EditarEmailNoValidoTokenViewModel(UsuarioService usuarioService) 
    {
        this.usuarioService = usuarioService;

        // The base raises DatosChanged after it has set EsRecuperoClave, so this handler sees the
        // flow of the data just received.
        DatosChanged += OnDatosChanged;
    }

    private void OnDatosChanged(object sender, DatosEmailNoValidoDto value)
    {
        // Spacing between the digit boxes is 15 for the five-box recovery code and 25 when only
        // three boxes are used.
        EspacioCodigo = EsRecuperoClave ? 15 : 25;

        if (!EsRecuperoClave)
        {
            // Outside recovery only three digits count, and clearing the last two keeps earlier
            // values out of the assembled code.
            CodigoCuartoDigito = string.Empty;
            CodigoQuintoDigito = string.Empty;
        }
    }

    #region COMANDOS
    [RelayCommand]
    private async Task ValidarToken()
    {
        try
        {
            string token = CuentaHelper.ArmarCodigo([
                CodigoPrimerDigito, CodigoSegundoDigito, CodigoTercerDigito, CodigoCuartoDigito, CodigoQuintoDigito
            ]);

            // A short code only sets the error message, and the service is not called.
            if (!ValidarToken(token))
            {
                return;
            }

            IsBusy = true;

            // TokenCorto marks the three-digit code used outside recovery, the same flag the email
            // screen sends when it asks for the code.
            var pedido = new PedidoValidarNuevoEmailTokenDto()
            {
                IdConsultaVid = DatosEmailNoValido.IdConsultaVid,
                Documento = DatosEmailNoValido.Documento,
                Email = DatosEmailNoValido.Email,
                TokenEmail = token,
                TokenCorto = !EsRecuperoClave,
            };

            var respuesta = await usuarioService.ValidarNuevoEmailToken(pedido);

            if (!respuesta.Valido)
            {
                await DisplayHelper.DisplayAlert("No fue posible validar el token");

                return;
            }

            if (EsRecuperoClave)
            {
                var datos = new RecuperarClaveDatosDto(new DatosUsuarioDto
                {
                    Documento = DatosEmailNoValido.Documento,
                    Email = DatosEmailNoValido.Email,
                    IdUsuario = DatosEmailNoValido.IdUsuario!.Value
                })
                {
                    Metodo = RecuperoClaveMetodo.Email
                };

                await Navegacion.IrAPagina<RecuperarClaveGenerarNuevaPage>(
                    Navegacion.ArmarParametros(datos));

                return;
            }

            // Outside recovery the response token is needed to open the profile, and without it
            // the user is sent back to the login page.
            if (string.IsNullOrWhiteSpace(respuesta.Token))
            {
                await DisplayHelper.DisplayAlert("No fue posible redirigir al perfil");

                await Navegacion.VolverHasta<LoginPage>();

                return;
            }

            App.Sesion.TokenUR = respuesta.Token;
            App.Sesion.Documento = DatosEmailNoValido.Documento;

            await Navegacion.IrAPerfil();
        }
        catch (SinInternetException se)
        {
            await DisplayHelper.DisplayAlert(se);

            return;
        }
        catch
        {
            await DisplayHelper.DisplayAlert(
                "No se envió el email", "No fue posible validar el código de verificación.\nPor favor, intentá nuevamente.");

            return;
        }
        finally
        {
            // This also runs after a short code, where IsBusy was never raised.
            IsBusy = false;
        }
    }
    #endregion

    #region FUNCIONES
    private bool ValidarToken(string token)
    {
        // The required length follows the flow: in recovery a four-character code fails (4 < 5),
        // while outside it any code of three or more characters passes.
        int largo = EsRecuperoClave ? 5 : 3;

        if (token.Length < largo)
        {
            MensajeError = "Completá todos los casilleros con el código de verificación";

            return false;
        }

        MensajeError = string.Empty;
        return true;
    }
    #endregion
}
