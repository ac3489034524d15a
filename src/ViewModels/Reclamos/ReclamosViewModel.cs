using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Models.Shared;
using TalsaVan.Mobile.App.Services.Pelvelix.MiCuenta;
using TalsaVan.Mobile.App.Utils.Helpers;
using TalsaVan.Mobile.App.Views.Reclamos;

namespace TalsaVan.Mobile.App.ViewModels.Reclamos
{
    /// <summary>
    /// First step of a complaint: the address it refers to. Province, locality and street are
    /// required, because TipoReclamoViewModel sends them.
    /// </summary>
    public partial class ReclamosViewModel : BaseViewModel
    {
        [ObservableProperty] IList<ProvinciaDto> provincias;
        [ObservableProperty] ProvinciaDto provincia;
        [ObservableProperty] string mensajeErrorProvincia;
        [ObservableProperty] string localidad;
        [ObservableProperty] string mensajeErrorLocalidad;
        [ObservableProperty] string calle;
        [ObservableProperty] string mensajeErrorCalle;
        [ObservableProperty] string numero;
        [ObservableProperty] string piso;
        [ObservableProperty] string depto;

        private readonly MiCuentaService miCuentaService;

        public ReclamosViewModel(MiCuentaService miCuentaService)
        {
            this.miCuentaService = miCuentaService;
            Title = "Reclamos";
        }

        /// <summary>
        /// Prefills the form from the session address only the first time, so coming back from the
        /// next step keeps what the user typed. The session holds the address once Mi Cuenta is
        /// loaded, so it is loaded here when the profile asked for it and Mi Cuenta was not opened.
        /// </summary>
        public async Task Iniciar()
        {
            if (Provincias != null)
            {
                return;
            }

            Provincias = CuentaHelper.CargarProvincias();
            if (App.Sesion.DebeCargarMiCuenta)
            {
                try
                {
                    IsBusy = true;
                    CuentaHelper.GuardarMiCuentaEnSesion(await miCuentaService.ObtenerDatosMiCuenta());
                }
                catch (Exception)
                {
                    // The form then starts from what the session holds; the user can still type it.
                }
                finally
                {
                    IsBusy = false;
                }
            }

            Provincia = Provincias.FirstOrDefault(p => p.IdProvincia.ToString() == App.Sesion.IdProvincia);
            Localidad = App.Sesion.Localidad;
            Calle = App.Sesion.Calle;
            Numero = App.Sesion.Numero;
            Piso = App.Sesion.Piso;
            Depto = App.Sesion.Depto;
        }

        [RelayCommand]
        private async Task Continuar()
        {
            if (!EsFormularioValido())
            {
                return;
            }

            // ArmarParametros names the parameter "Domicilio", the query key TipoReclamoViewModel reads.
            var domicilio = new DomicilioDto
            {
                Calle = Calle,
                Numero = Numero,
                Piso = Piso,
                Depto = Depto,
                Localidad = Localidad,
                IdProvincia = Provincia.IdProvincia
            };

            await Navegacion.IrAPagina<TipoReclamoPage>(Navegacion.ArmarParametros(domicilio));
        }

        /// <summary>
        /// Every field is checked before combining, so each one shows its own message.
        /// </summary>
        private bool EsFormularioValido()
        {
            MensajeErrorProvincia = Provincia is null ? "Seleccioná una provincia." : string.Empty;
            MensajeErrorLocalidad = string.IsNullOrWhiteSpace(Localidad) ? "Ingresá la localidad." : string.Empty;
            MensajeErrorCalle = string.IsNullOrWhiteSpace(Calle) ? "Ingresá la calle." : string.Empty;

            return string.IsNullOrEmpty(MensajeErrorProvincia)
                && string.IsNullOrEmpty(MensajeErrorLocalidad)
                && string.IsNullOrEmpty(MensajeErrorCalle);
        }
    }
}
