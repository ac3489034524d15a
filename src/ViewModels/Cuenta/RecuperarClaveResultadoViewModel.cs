/*
 * Shows the outcome of key recovery and, on success, signs the user in with the new key. When
 * Datos arrives through navigation, OnDatosChanged fills the icon, texts, font and button label
 * from ResultadoExitoso. Continuar then either returns to login, or calls IniciarSesion with the
 * document and NuevaClave. After that it stores the document and token in App.Sesion and opens the
 * profile.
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

/// <summary>
/// Resultado de la recuperación: clave cambiada (Datos.ResultadoExitoso) o cuestionario no superado.
/// </summary>
public partial class RecuperarClaveResultadoViewModel : RecuperarClaveViewModel
{
    private readonly UsuarioService usuarioService;

    [ObservableProperty]
    private string icono;

    [ObservableProperty]
    private string primerTexto;

    [ObservableProperty]
    private FontAttributes fuentePrimerTexto;

    [ObservableProperty]
    private string segundoTexto;

    [ObservableProperty]
    private string botonTexto;

    public RecuperarClaveResultadoViewModel(UsuarioService usuarioService)
    {
        this.usuarioService = usuarioService;
        DatosChanged += OnDatosChanged;
    }

    /// <summary>
    /// Runs through DatosChanged, which the base raises each time Datos is set, so the page texts
    /// follow the latest value.
    /// </summary>
    private void OnDatosChanged(object? sender, RecuperarClaveDatosDto value)
    {
        if (value.ResultadoExitoso)
        {
            Icono = "ico_validado";
            PrimerTexto = "¡Excelente!";
            FuentePrimerTexto = FontAttributes.Bold;
            SegundoTexto = "Tu clave fue modificada con éxito.";
            BotonTexto = "INGRESAR";
        }
        else
        {
            Icono = "ico_no_validado";
            PrimerTexto = "Tu identidad no fue validada.";
            FuentePrimerTexto = FontAttributes.None;
            SegundoTexto = "No fue posible recuperar tu clave.";
            BotonTexto = "VOLVER";
        }
    }

    /// <summary>
    /// After a successful change the user signs in with the new key (Datos.NuevaClave), as
    /// LoginClaveViewModel does; after a failure it goes back to login.
    /// </summary>
    [RelayCommand]
    private async Task Continuar()
    {
        if (!Datos.ResultadoExitoso)
        {
            await VolverALogin();
            return;
        }

        try
        {
            IsBusy = true;

            // Usuario is the document, the same value that is stored below as Sesion.Documento.
            var pedido = new PedidoInicioSesionDto
            {
                Usuario = Datos.Documento,
                Clave = Datos.NuevaClave
            };

            var respuesta = await usuarioService.IniciarSesion(pedido);

            // When the server does not allow the account's e-mail, the session is left unset and
            // the e-mail fix flow opens with FlujoNavegacion.Login.
            if (!respuesta.EmailPermitido)
            {
                var parametros = new DatosEmailNoValidoDto()
                {
                    Documento = Datos.Documento,
                    Email = Datos.Email,
                    Navegacion = FlujoNavegacion.Login
                };

                await Navegacion.IrAPagina<EmailNoValidoPage>(Navegacion.ArmarParametros(parametros));
                return;
            }

            // Set before navigating, so the session is already filled when the profile opens.
            App.Sesion.Documento = Datos.Documento;
            App.Sesion.TokenUR = respuesta.Token;

            await Navegacion.IrAPerfil();
        }
        catch (SinInternetException ex)
        {
            await DisplayHelper.DisplayAlert(ex);
        }
        catch (VersionObsoletaException)
        {
            // An outdated version clears TokenUR and shows no alert here, so the user stays on
            // this page.
            App.Sesion.TokenUR = string.Empty;
        }
        catch (Exception)
        {
            // Any other failure, including a rejected key, shows the same retry message.
            await DisplayHelper.DisplayAlert("No fue posible iniciar sesión.\nPor favor, intentá nuevamente.");
        }
        finally
        {
            IsBusy = false;
        }
    }
}
