using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Services.Pelvelix.MiCuenta;
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;
using TalsaVan.Mobile.App.Views.Perfil.MiCuenta;

namespace TalsaVan.Mobile.App.ViewModels.Perfil
{
    /// <summary>
    /// Mi Cuenta screen, and the base of the edit view models. The constructor does no I/O,
    /// because the subclasses set their own fields after it.
    /// </summary>
    public partial class MiCuentaViewModel : BaseViewModel
    {
        private readonly MiCuentaService miCuentaService;

        [ObservableProperty]
        private string dni;
        [ObservableProperty]
        private string vencimientoDni;
        [ObservableProperty]
        private string nombreCompleto;
        [ObservableProperty]
        private string genero;
        [ObservableProperty]
        private string email;
        [ObservableProperty]
        private string celular;
        [ObservableProperty]
        private string domicilio;
        [ObservableProperty]
        private string detalleDomicilio;

        public MiCuentaViewModel(MiCuentaService miCuentaService)
        {
            this.miCuentaService = miCuentaService;
            Title = "Mi Cuenta";
        }

        /// <summary>
        /// The account is fetched when the profile asked for it (once per login), or while the profile
        /// has not loaded this login (a new account opens on the report tab); otherwise the session
        /// already holds it, including the changes saved by the edit pages.
        /// </summary>
        public async Task CargarMiCuenta()
        {
            try
            {
                if (App.Sesion.DebeCargarMiCuenta || !App.Sesion.PerfilCargado)
                {
                    IsBusy = true;
                    var respuesta = await miCuentaService.ObtenerDatosMiCuenta();
                    CuentaHelper.GuardarMiCuentaEnSesion(respuesta);
                }

                MostrarDatos();
            }
            catch (SinInternetException ex)
            {
                await DisplayHelper.DisplayAlert(ex);
            }
            catch (Exception)
            {
                await DisplayHelper.DisplayAlert("No fue posible cargar los datos de tu cuenta.\nPor favor, intentá más tarde.");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Saves the whole account record. It throws on failure, so callers update the session only
        /// after it returns.
        /// </summary>
        protected async Task GuardarMiCuenta(PedidoDatosMiCuentaDto pedido)
        {
            var respuesta = await miCuentaService.GuardarDatosMiCuenta(pedido);
            App.Sesion.TokenUR = respuesta.TokenUR;
        }

        [RelayCommand]
        private async Task EditarDocumento()
        {
            await Navegacion.IrAPagina<EdicionDocumentoPage>();
        }

        [RelayCommand]
        private async Task EditarRazonSocial()
        {
            await Navegacion.IrAPagina<EdicionRazonSocialPage>();
        }

        [RelayCommand]
        private async Task EditarEmail()
        {
            await Navegacion.IrAPagina<EdicionEmailPage>();
        }

        [RelayCommand]
        private async Task EditarCelular()
        {
            await Navegacion.IrAPagina<EdicionCelularPage>();
        }

        [RelayCommand]
        private async Task EditarDomicilio()
        {
            await Navegacion.IrAPagina<EdicionDomicilioPage>();
        }

        private void MostrarDatos()
        {
            Dni = Normalizaciones.FormatearDni(App.Sesion.Dni);
            VencimientoDni = App.Sesion.FechaVencimientoDni?.ToString("dd-MM-yyyy") ?? string.Empty;
            NombreCompleto = Normalizaciones.FormatearNombreCompleto(App.Sesion.Nombre, App.Sesion.Apellido);
            Genero = App.Sesion.Sexo switch
            {
                'M' => "Masculino",
                'F' => "Femenino",
                _ => string.Empty,
            };
            Email = App.Sesion.Email;
            // The area code is shown in brackets, the same way the SMS code page shows the number.
            Celular = string.IsNullOrWhiteSpace(App.Sesion.Celular) || string.IsNullOrWhiteSpace(App.Sesion.Area)
                ? App.Sesion.Celular
                : $"({App.Sesion.Area}) {App.Sesion.Celular}";

            // First line: street and number. Second line: floor, apartment, locality and province.
            Domicilio = UnirPartes(" ", App.Sesion.Calle, App.Sesion.Numero);
            var provincia = CuentaHelper.CargarProvincias().FirstOrDefault(p => p.IdProvincia.ToString() == App.Sesion.IdProvincia);
            DetalleDomicilio = UnirPartes(", ",
                !string.IsNullOrWhiteSpace(App.Sesion.Piso) ? "Piso " + App.Sesion.Piso : null,
                !string.IsNullOrWhiteSpace(App.Sesion.Depto) ? "Depto " + App.Sesion.Depto : null,
                App.Sesion.Localidad,
                provincia?.Descripcion);
        }

        private static string UnirPartes(string separador, params string[] partes)
        {
            return string.Join(separador, partes.Where(p => !string.IsNullOrWhiteSpace(p)));
        }
    }
}
