/*
 * Runs the first step of sign-in. It validates the typed document locally, then asks
 * usuarioService whether a user exists for it on this device's UUID. The reply is checked in
 * order: an invalid device goes to the user-limit page, and a blocked reply without user records
 * goes to customer service. A missing user without records goes to sign-up with the typed
 * document. Otherwise the returned records are mapped: several lead to the ambiguous-login page,
 * and a single one leads to the password page. Failures end in alerts, and IsBusy marks the
 * pending request.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Models.Cuenta;
using TalsaVan.Mobile.App.Services.Dispositivo;
using TalsaVan.Mobile.App.Services.Pelvelix.Usuario;
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;
using TalsaVan.Mobile.App.Views;
using TalsaVan.Mobile.App.Views.Cuenta;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace TalsaVan.Mobile.App.ViewModels.Cuenta
{
    public partial class LoginViewModel : BaseViewModel
    {
        private UsuarioService usuarioService;
        private DispositivoService dispositivoService;

        [ObservableProperty]
        private string documento;

        [ObservableProperty]
        private string mensajeError;

        public LoginViewModel(UsuarioService usuarioService, DispositivoService dispositivoService)
        {
            this.usuarioService = usuarioService;
            this.dispositivoService = dispositivoService;
            Title = "Iniciar Sesión";
        }

        [RelayCommand]
        private async Task Login()
        {
            try
            {
                // Validation writes its own message to MensajeError, so nothing else is shown when
                // it fails.
                if (!EsLoginValido())
                {
                    return;
                }

                IsBusy = true;

                var pedido = new PedidoExisteUsuarioDto
                {
                    Documento = Documento,
                    DispositivoUUID = dispositivoService.Uuid,
                };

                RespuestaExisteUsuarioDto existeUsuario = await usuarioService.ExisteUsuario(pedido);

                // The device check comes first, so a device over the limit never reaches the
                // blocked or existence checks.
                if (!existeUsuario.DispositivoValido)
                {
                    await Navegacion.IrAPagina<LimiteUsuariosPage>();

                    return;
                }

                // Blocked only diverts when no user records came back; a blocked reply with
                // records falls through to the mapping below.
                if (existeUsuario.Bloqueado && existeUsuario.DatosUsuarios == null)
                {
                    await Navegacion.IrAPagina<AtencionAlClientePage>();

                    return;
                }

                // Likewise, sign-up is chosen only when the user does not exist and no records
                // were returned.
                if (!existeUsuario.Existe && existeUsuario.DatosUsuarios == null)
                {
                    await Navegacion.IrAAlta(Documento);

                    return;
                }

                var datosUsuario = MapearDatosUsuario(existeUsuario.DatosUsuarios);

                // More than one record for the same document means the user must choose which
                // account to sign in with.
                if (datosUsuario.Count > 1)
                {
                    var parametros = new DatosUsuarioAmbiguoDto(datosUsuario);

                    await Navegacion.IrAPagina<LoginAmbiguoPage>(Navegacion.ArmarParametros(parametros));
                }
                else
                {
                    // The first record and a DatosLoginDto built from the typed document match the
                    // two query properties LoginClaveViewModel declares.
                    await Navegacion.IrAPagina<LoginClavePage>(Navegacion.ArmarParametros(datosUsuario.First(), new DatosLoginDto(Documento)));
                }
            }
            catch (SinInternetException ex)
            {
                await DisplayHelper.DisplayAlert(ex);
            }
            catch (VersionObsoletaException ex)
            {
                // An obsolete version only clears the stored token; no alert is shown from this
                // handler.
                App.Sesion.TokenUR = string.Empty;
            }
            catch (Exception ex)
            {
                await DisplayHelper.DisplayAlert("No fue posible iniciar sesión.\nPor favor, intentá nuevamente.");
            }
            finally
            {
                IsBusy = false;
            }
        }

        private bool EsLoginValido()
        {
            // Clears any earlier error so a passing validation leaves no stale message.
            MensajeError = string.Empty;

            if (string.IsNullOrWhiteSpace(Documento))
            {
                MensajeError = "Completá tu número de documento.";

                return false;
            }

            // The format check runs on the trimmed text, so leading or trailing spaces alone do
            // not fail it.
            var match = Normalizaciones.regexSoloNumeros.Match(Documento.Trim());

            if (!match.Success)
            {
                MensajeError = "El documento sólo acepta números.";

                return false;
            }

            // The length rule applies to the text as returned by DocumentosHelper.Limpiar, not to
            // the raw input.
            var documentoNormalizado = DocumentosHelper.Limpiar(Documento);

            // Accepts 6, 7 or 8 characters (DNI) or exactly 11 (CUIT/CUIL). For example, 20123456
            // has 8 and passes, while 2012345678 has 10, falls outside both ranges and is
            // rejected.
            if (!(documentoNormalizado.Length >= 6 && documentoNormalizado.Length <= 8)
                && documentoNormalizado.Length != 11)
            {
                MensajeError = "Asegurate de ingresar entre 6 y 8 dígitos para el DNI u 11 dígitos para el CUIT/CUIL.";

                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies each returned record field by field in the same order; the size of the result
        /// decides between the ambiguous and password pages.
        /// </summary>
        private IList<DatosUsuarioDto> MapearDatosUsuario(IList<RespuestaDatosUsuariosDto> datos)
        {
            IList<DatosUsuarioDto> mapeados = new List<DatosUsuarioDto>();

            foreach (var usuario in datos)
            {
                mapeados.Add(new DatosUsuarioDto
                {
                    Documento = usuario.Documento,
                    IdUsuario = usuario.IdUsuario,
                    RazonSocial = usuario.RazonSocial,
                    Nombre = usuario.Nombre,
                    Apellido = usuario.Apellido,
                    Email = usuario.Email,
                    CodArea = usuario.CodArea,
                    Numero = usuario.Numero,
                    CelularValidado = usuario.CelularValidado,
                    EmailPermitido = usuario.EmailPermitido
                });
            }

            return mapeados;
        }
    }
}
