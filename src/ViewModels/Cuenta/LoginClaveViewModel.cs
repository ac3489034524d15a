/*
 * Runs the password step of sign-in for a user whose data arrives through the DatosUsuario and
 * DatosLogin query properties. IniciarSesion rejects a blank password and sends the user's
 * document and password to usuarioService. If the reply says the email is not permitted, it goes
 * to EmailNoValidoPage. Otherwise it stores the document and token in App.Sesion and opens the
 * profile. RecuperarClave passes the same user data to the first password-recovery page.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Models.Cuenta;
using TalsaVan.Mobile.App.Services.Pelvelix.Usuario;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;
using TalsaVan.Mobile.App.Views.Cuenta;
using Microsoft.Maui.Controls;
using System;
using System.Threading.Tasks;

namespace TalsaVan.Mobile.App.ViewModels.Cuenta
{
    [QueryProperty(nameof(DatosUsuario), nameof(DatosUsuario))]
    [QueryProperty(nameof(DatosLogin), nameof(DatosLogin))]
    public partial class LoginClaveViewModel : BaseViewModel
    {
        private UsuarioService usuarioService;

        /// <summary>
        /// Set from navigation query parameters; both commands read its fields directly, so the
        /// page must be opened with this value supplied.
        /// </summary>
        [ObservableProperty]
        private DatosUsuarioDto datosUsuario;

        [ObservableProperty]
        private DatosLoginDto datosLogin;

        [ObservableProperty]
        private string clave;

        public LoginClaveViewModel(UsuarioService usuarioService)
        {
            this.usuarioService = usuarioService;
            Title = "Iniciar Sesión";
        }

        [RelayCommand]
        private async Task IniciarSesion()
        {
            try
            {
                // A blank or whitespace-only password gets the same message as a rejected one and
                // returns before IsBusy is set, so no request is sent.
                if (string.IsNullOrWhiteSpace(Clave))
                {
                    await DisplayHelper.DisplayAlert("Datos incorrectos", "La clave es incorrecta. Si aún no estás registrado, creá una cuenta.");
                    return;
                }

                IsBusy = true;

                var pedido = new PedidoInicioSesionDto
                {
                    Usuario = DatosUsuario.Documento,
                    Clave = Clave
                };

                var respuesta = await usuarioService.IniciarSesion(pedido);

                // When the email is not permitted, App.Sesion is left untouched and the user's
                // data is forwarded tagged with FlujoNavegacion.Login.
                if (!respuesta.EmailPermitido)
                {
                    var parametros = new DatosEmailNoValidoDto()
                    {
                        Documento = DatosUsuario.Documento,
                        Email = DatosUsuario.Email,
                        Nombre = DatosUsuario.Nombre,
                        Apellido = DatosUsuario.Apellido,
                        Navegacion = FlujoNavegacion.Login
                    };

                    await Navegacion.IrAPagina<EmailNoValidoPage>(Navegacion.ArmarParametros(parametros));
                    return;
                }

                // The session document and token are written only after the email check passes,
                // just before the profile opens.
                App.Sesion.Documento = DatosUsuario.Documento;
                App.Sesion.TokenUR = respuesta.Token;

                await Navegacion.IrAPerfil();
            }
            catch (SinInternetException ex)
            {
                await DisplayHelper.DisplayAlert(ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                // An UnauthorizedAccessException from the service is shown as a wrong password.
                await DisplayHelper.DisplayAlert("Datos incorrectos", "La clave es incorrecta. Si aún no estás registrado, creá una cuenta.");
            }
            catch (VersionObsoletaException ex)
            {
                // An obsolete version only clears the stored token here; no alert is shown from
                // this handler.
                App.Sesion.TokenUR = string.Empty;
            }
            catch (Exception ex)
            {
                await DisplayHelper.DisplayAlert("No fue posible iniciar sesión.\nPor favor, intentá nuevamente.");
            }
            finally
            {
                // Runs on every exit, including the blank-password return, so IsBusy never stays
                // true.
                IsBusy = false;
            }
        }

        [RelayCommand]
        private async Task RecuperarClave()
        {
            var parametros = new RecuperarClaveDatosDto(DatosUsuario);

            await Navegacion.IrAPagina<RecuperarClaveInicioPage>(Navegacion.ArmarParametros(parametros));
        }
    }
}
