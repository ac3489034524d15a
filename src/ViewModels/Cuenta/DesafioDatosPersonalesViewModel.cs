/*
 * Checks the personal-data form and starts identity validation. The command validates document,
 * first name and last name, then normalizes them on Alta and sends them with the device Uuid to
 * AltaVI. On a valid reply it stores the identification id and which challenges are available,
 * then opens ExplicacionDesafiosPage with Alta as parameters. Field errors go to the three bound
 * message properties, while service and connection errors show alerts.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Services.Dispositivo;
using TalsaVan.Mobile.App.Services.Pelvelix.AltaDesafio;
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;
using TalsaVan.Mobile.App.Views.Cuenta;
using System.Text.RegularExpressions;

namespace TalsaVan.Mobile.App.ViewModels.Cuenta
{
    public partial class DesafioDatosPersonalesViewModel : AltaViewModel
    {
        private readonly AltaDesafioService desafioService;
        private readonly DispositivoService dispositivoService;

        [ObservableProperty]
        private string mensajeErrorDocumento;
        [ObservableProperty]
        private string mensajeErrorNombre;
        [ObservableProperty]
        private string mensajeErrorApellido;

        public DesafioDatosPersonalesViewModel(AltaDesafioService desafioService, DispositivoService dispositivoService)
        {
            this.desafioService = desafioService;
            this.dispositivoService = dispositivoService;
        }

        [RelayCommand]
        private async Task ValidarDatosPersonales()
        {
            try
            {
                // Invalid input stops here, before IsBusy is set, leaving the messages set by the
                // validators on screen.
                if (!this.EsFormularioValido())
                    return;

                this.IsBusy = true;
                // Formatting runs only after validation passes, so Alta keeps the cleaned document
                // and formatted names for the request and for the later steps.
                this.FormatearDatos();

                var pedido = new PedidoAltaVIDto()
                {
                    Documento = this.Alta.Documento,
                    Nombre = this.Alta.Nombre,
                    Apellido = this.Alta.Apellido,
                    Uuid = this.dispositivoService.Uuid
                };
                var respuesta = await this.desafioService.AltaVI(pedido);

                // An invalid reply leaves Alta's identification fields untouched and stays on this
                // page.
                if (!respuesta.Valido)
                {
                    await DisplayHelper.DisplayAlert("No se pudo identificar la identidad. Por favor, verificá los datos.");
                    return;
                }

                this.Alta.IdIdentificacion = respuesta.IdIdentificador;
                this.Alta.NroTramiteDniDisponible = respuesta.NroTramiteDniDisponible;
                this.Alta.EscaneoDniDisponible = respuesta.EscaneoDniDisponible;
                this.Alta.CuestionarioDisponible = respuesta.CuestionarioDisponible;

                await Navegacion.IrAPagina<ExplicacionDesafiosPage>(Navegacion.ArmarParametros(this.Alta));
            }
            catch (SinInternetException ex)
            {
                await DisplayHelper.DisplayAlert(ex);
            }
            catch (VersionObsoletaException)
            {
            }
            catch (Exception ex)
            {
                // Any other error, including a failed service call, shows a generic connection
                // message.
                await DisplayHelper.DisplayAlert("Hubo un problema con la conexión.\nPor favor, intentá nuevamente más tarde.");
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        private bool EsFormularioValido()
        {
            // All three validators run before their results are combined, so every field gets its
            // own message in one pass instead of stopping at the first error.
            var docValido = this.ValidarDocumento();
            var nombreValido = this.ValidarNombre();
            var apellidoValido = this.ValidarApellido();

            return docValido && nombreValido && apellidoValido;
        }

        private bool ValidarDocumento()
        {
            // Each validator clears its message first, so a corrected field loses its old error.
            this.MensajeErrorDocumento = string.Empty;

            // Validation uses the cleaned value but leaves Alta.Documento as typed; FormatearDatos
            // writes the cleaned value later.
            var documento = DocumentosHelper.Limpiar(this.Alta.Documento);

            if (string.IsNullOrWhiteSpace(documento))
            {
                this.MensajeErrorDocumento = "Ingresá tu documento";
                return false;
            }

            // Either a DNI or a CUIT form is accepted, as judged by DocumentosHelper.
            var valido = DocumentosHelper.EsDni(documento) || DocumentosHelper.EsCuit(documento);

            if (!valido)
            {
                this.MensajeErrorDocumento = "Documento incorrecto";
            }

            return valido;
        }

        private bool ValidarNombre()
        {
            this.MensajeErrorNombre = string.Empty;

            if (string.IsNullOrWhiteSpace(this.Alta.Nombre))
            {
                this.MensajeErrorNombre = "Ingresá tu nombre completo";
                return false;
            }

            // The empty check comes first, so a blank name gets the "enter your name" message
            // rather than the letters-only one.
            if (!Normalizaciones.regexSoloLetras.Match(this.Alta.Nombre).Success)
            {
                this.MensajeErrorNombre = "El nombre solo acepta letras";
                return false;
            }

            return true;
        }

        private bool ValidarApellido()
        {
            this.MensajeErrorApellido = string.Empty;

            if (string.IsNullOrWhiteSpace(this.Alta.Apellido))
            {
                this.MensajeErrorApellido = "Ingresá tu apellido completo";
                return false;
            }

            // Same two checks as ValidarNombre, in the same order, with the apellido messages.
            if (!Normalizaciones.regexSoloLetras.Match(this.Alta.Apellido).Success)
            {
                this.MensajeErrorApellido = "El apellido solo acepta letras";
                return false;
            }

            return true;
        }

        private void FormatearDatos()
        {
            this.Alta.Documento = DocumentosHelper.Limpiar(this.Alta.Documento);
            this.Alta.Nombre = Normalizaciones.FormatearNombre(this.Alta.Nombre);
            this.Alta.Apellido = Normalizaciones.FormatearNombre(this.Alta.Apellido);
        }
    }
}
