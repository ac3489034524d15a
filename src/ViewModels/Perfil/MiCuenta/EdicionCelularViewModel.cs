/*
 * Lets the user change the account phone number. The constructor fills Area and Celular from
 * App.Sesion. The EnviarSms command validates both fields, checks that together they make ten
 * digits, and asks MiCuentaService to send a code. When the service reports the code was sent, the
 * consultation id and the entered Area and Celular are packed into a ConsultaVid and passed to
 * EdicionCelularTokenPage. App.Sesion is not changed here. Field errors go to MensajeErrorArea and
 * MensajeErrorCelular, while length and service failures are shown as alerts.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Diagnostics.CodeAnalysis;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Models.Vid;
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.Services.Pelvelix.MiCuenta;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;
using TalsaVan.Mobile.App.Views.Perfil.MiCuenta;

namespace TalsaVan.Mobile.App.ViewModels.Perfil.MiCuenta
{
    public partial class EdicionCelularViewModel : MiCuentaViewModel
    {
        /// <summary>
        /// Kept as well as passed to the base, so that EnviarSms can call EnviarTelefono on it.
        /// </summary>
        private MiCuentaService miCuentaService;

        [ObservableProperty]
        private string? area;
        [ObservableProperty]
        private string? mensajeErrorArea;
        [ObservableProperty]
        private string? mensajeErrorCelular;

        public EdicionCelularViewModel(MiCuentaService miCuentaService) : base(miCuentaService)
        {
            this.miCuentaService = miCuentaService;

            Area = App.Sesion.Area;
            Celular = App.Sesion.Celular;
        }

        [RelayCommand]
        private async Task EnviarSms()
        {
            try
            {
                // Set before validation so that every early return below still passes through
                // finally, which clears it.
                IsBusy = true;

                if (!EsFormularioValido())
                    return;

                // Area allows 2–4 digits and Celular allows 6–8, so a pair of valid fields can
                // still fail this sum. "11" with "12345678" passes, and so does "351" with
                // "1234567", but "11" with "1234567" gives 9 and is rejected. The null-forgiving
                // operators rest on EsFormularioValido having already rejected null or blank
                // values.
                if ((Area!.Length + Celular!.Length) != 10)
                {
                    await DisplayHelper.DisplayAlert("El número no es válido, debes ingresar 10 dígitos.");
                    return;
                }

                PedidoMiCuentaTelefonoDto pedido = new()
                {
                    CodArea = this.Area,
                    Numero = Celular
                };

                var telefonoResponse = await miCuentaService.EnviarTelefono(pedido);

                // A response with Enviado false ends here, with an alert and no navigation.
                if (!telefonoResponse.Enviado)
                {
                    await DisplayHelper.DisplayAlert("No fue posible enviar el código.\nPor favor, intentá más tarde.");
                    return;
                }

                // The next page receives the id returned for the sent code, plus the number as
                // typed under the keys Area and Celular.
                var consultaVid = new ConsultaVid();
                consultaVid.IdConsultaVid = telefonoResponse.IdConsultaVid;
                consultaVid.DatosAdicionales.Add("Area", Area);
                consultaVid.DatosAdicionales.Add("Celular", Celular);

                await Navegacion.IrAPagina<EdicionCelularTokenPage>(
                    Navegacion.ArmarParametros(consultaVid)
                );
            }
            catch (SinInternetException ex)
            {
                // A missing connection is reported using the exception itself; every other failure
                // gets the same generic message.
                await DisplayHelper.DisplayAlert(ex);
                return;
            }
            catch (Exception ex)
            {
                await DisplayHelper.DisplayAlert("No fue posible enviar el código.\nPor favor, intentá más tarde.");
                return;
            }
            finally
            {
                IsBusy = false;
            }

        }

        private bool EsFormularioValido()
        {
            // Both checks run before they are combined, so each field gets its own message
            // refreshed. A single && expression would skip EsCelularValido once the area had
            // failed.
            bool esAreaValido = EsAreaValido();
            bool esCelularValido = EsCelularValido();

            return esAreaValido && esCelularValido;
        }

        private bool EsAreaValido()
        {
            if (string.IsNullOrWhiteSpace(Area))
            {
                MensajeErrorArea = "Ingresá el código de área";
                return false;
            }

            if (!Normalizaciones.regexSoloNumeros.Match(Area).Success)
            {
                MensajeErrorArea = "El código de área solo acepta números";
                return false;
            }

            // Runs only after the pattern check, so Length here counts characters that already
            // matched Normalizaciones.regexSoloNumeros.
            if (Area.Length < 2 || Area.Length > 4)
            {
                MensajeErrorArea = "Ingresá un código de área válido.";
                return false;
            }

            // Clearing the message on success removes an error left over from an earlier attempt.
            MensajeErrorArea = string.Empty;
            return true;
        }

        private bool EsCelularValido()
        {
            if (string.IsNullOrWhiteSpace(Celular))
            {
                MensajeErrorCelular = "Ingresá el número de celular";
                return false;
            }

            if (!Normalizaciones.regexSoloNumeros.Match(Celular).Success)
            {
                MensajeErrorCelular = "El número de celular solo acepta números";
                return false;
            }

            // The current number is refused only when the session marks it as validated. An
            // unvalidated current number passes on to the length check and can be sent again.
            if (Celular.Equals(App.Sesion.Celular) && App.Sesion.CelularValidado)
            {
                MensajeErrorCelular = "Es tu celular";
                return false;
            }

            if (Celular.Length < 6 || Celular.Length > 8)
            {
                MensajeErrorCelular = "Ingresá un número de teléfono válido.";
                return false;
            }

            MensajeErrorCelular = string.Empty;
            return true;
        }
    }
}
