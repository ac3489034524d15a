using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Services.Dispositivo;
using TalsaVan.Mobile.App.Services.Pelvelix.Usuario;
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;
using TalsaVan.Mobile.App.Views.Localizador;
using TalsaVan.Mobile.App.Views.Perfil;

namespace TalsaVan.Mobile.App.ViewModels.Perfil
{
    /// <summary>
    /// Home tab. After a login only the document and token are in the session, so the first
    /// appearance loads the user, the credits and the unread notifications.
    /// </summary>
    public partial class PerfilViewModel : BaseViewModel
    {
        private readonly UsuarioService usuarioService;
        private readonly DispositivoService dispositivoService;

        [ObservableProperty]
        private string iniciales;
        [ObservableProperty]
        private string nombreCompleto;
        [ObservableProperty]
        private string documento;

        public PerfilViewModel(UsuarioService usuarioService, DispositivoService dispositivoService)
        {
            this.usuarioService = usuarioService;
            this.dispositivoService = dispositivoService;
            // Set here because the page copies it to its label once, at construction.
            Title = "Inicio";
        }

        /// <summary>
        /// The user is loaded once per session (PerfilCargado is cleared by LimpiarDatos); the header
        /// is refreshed from the session on every call, so edits made in Mi Cuenta show here.
        /// </summary>
        public async Task Iniciar()
        {
            try
            {
                if (!App.Sesion.PerfilCargado)
                {
                    IsBusy = true;

                    var pedido = new PedidoIniciarUsuarioDto
                    {
                        Uuid = dispositivoService.Uuid,
                        TokenNotificacion = dispositivoService.TokenNotificacion
                    };
                    var respuesta = await usuarioService.Iniciar(pedido);
                    App.Sesion.Documento = respuesta.Documento;
                    App.Sesion.Nombre = respuesta.Nombre;
                    App.Sesion.Apellido = respuesta.Apellido;
                    App.Sesion.Dni = respuesta.Dni;
                    App.Sesion.Email = respuesta.Email;
                    App.Sesion.Area = respuesta.Area;
                    App.Sesion.Celular = respuesta.Celular;
                    App.Sesion.CelularValidado = respuesta.CelularValidado;
                    App.Sesion.Creditos = respuesta.Creditos;
                    App.Sesion.CantidadDeNotificaciones = respuesta.CantidadNotificacionesNoLeidas;

                    App.Sesion.PerfilCargado = true;
                    // The rest of the account (address, expiry date, sex) is fetched by Mi Cuenta,
                    // once for this login.
                    App.Sesion.DebeCargarMiCuenta = true;

                    BadgeManager.ChangeValue(ShellTemplate.Localizador, App.Sesion.Creditos);
                    BadgeManager.ChangeValue(ShellTemplate.Notificaciones, App.Sesion.CantidadDeNotificaciones);
                }

                NombreCompleto = Normalizaciones.FormatearNombreCompleto(App.Sesion.Nombre, App.Sesion.Apellido);
                Iniciales = $"{Inicial(App.Sesion.Nombre)}{Inicial(App.Sesion.Apellido)}";
                Documento = DocumentosHelper.Formatear(App.Sesion.Documento);
            }
            catch (SinInternetException ex)
            {
                await DisplayHelper.DisplayAlert(ex);
            }
            catch (SesionVencidaException ex)
            {
                await DisplayHelper.DisplayAlert(ex, "Sesión vencida");
                App.Sesion.LimpiarDatos();
                await Navegacion.IrALogin();
            }
            catch (VersionObsoletaException)
            {
                // UsuarioService has already opened the outdated-version page.
            }
            catch (Exception)
            {
                await DisplayHelper.DisplayAlert("Ocurrió un problema al cargar tu perfil.\nPor favor, intentá más tarde.");
            }
            finally
            {
                IsBusy = false;
            }
        }

        [RelayCommand]
        private async Task VerMiInforme()
        {
            await Navegacion.IrAInforme();
        }

        [RelayCommand]
        private async Task BuscarInformesDeTerceros()
        {
            await Navegacion.IrALocalizador();
        }

        [RelayCommand]
        private async Task BusquedaAvanzada()
        {
            await Navegacion.IrAPagina<BusquedaAvanzadaPage>();
        }

        [RelayCommand]
        private async Task CompartirApp()
        {
            await Navegacion.IrAPagina<InvitarAmigosPage>();
        }

        private static string Inicial(string texto)
        {
            return string.IsNullOrWhiteSpace(texto) ? string.Empty : texto.Trim().Substring(0, 1).ToUpper();
        }
    }
}
