/*
 * First step of changing the account e-mail: it checks the typed address locally and asks the
 * service to send a code to it. When the server reports the address as allowed, unused and sent,
 * it opens EdicionEmailTokenPage with a ConsultaVid carrying the query id and the trimmed address.
 * Every failure keeps the user on this page, either as MensajeError under the field or as an
 * alert.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Models.Vid;
using TalsaVan.Mobile.App.Services.Pelvelix.MiCuenta;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;
using TalsaVan.Mobile.App.Views.Perfil.MiCuenta;

namespace TalsaVan.Mobile.App.ViewModels.Perfil.MiCuenta
{
    public partial class EdicionEmailViewModel : MiCuentaViewModel
    {
        /// <summary>
        /// Kept alongside the base class copy so this view model can call EnviarEmail directly.
        /// </summary>
        private MiCuentaService miCuentaService;

        [ObservableProperty]
        private string mensajeError;

        /// <summary>
        /// Starts from the e-mail held in the session.
        /// </summary>
        public EdicionEmailViewModel(MiCuentaService miCuentaService) : base(miCuentaService)
        {
            this.miCuentaService = miCuentaService;

            Email = App.Sesion.Email;
        }

        [RelayCommand]
        private async Task GuardarEmail()
        {
            try
            {
                // Validation runs before IsBusy is set, so an invalid address never reaches the
                // service.
                if (!EsEmailValido())
                    return;

                IsBusy = true;

                // The trimmed value is both what is sent and what is handed to the code page, so
                // the session later holds the address without surrounding spaces.
                var email = Email.Trim();
                var respuesta = await miCuentaService.EnviarEmail(new PedidoMiCuentaEmailDto { Email = email });

                // The three answers are checked in this order: a disallowed address wins over one
                // already in use, and only an allowed, free address can be reported as not sent.
                if (!respuesta.EmailPermitido)
                {
                    MensajeError = "El correo electrónico no está permitido. Probá con uno nuevo.";
                    return;
                }

                if (respuesta.Existe)
                {
                    MensajeError = "El correo que estás ingresando ya se encuentra en uso. Probá con uno nuevo.";
                    return;
                }

                if (!respuesta.Enviado)
                {
                    await DisplayHelper.DisplayAlert("No se envió el email", "No fue posible enviar el email.\nPor favor, intentá nuevamente más tarde.");
                    return;
                }

                // The code screen receives the query id and the address the code was sent to.
                var consultaVid = new ConsultaVid();
                consultaVid.IdConsultaVid = respuesta.IdConsultaVid;
                consultaVid.DatosAdicionales.Add("Email", email);

                await Navegacion.IrAPagina<EdicionEmailTokenPage>(
                    Navegacion.ArmarParametros(consultaVid)
                );
            }
            catch (SinInternetException ex)
            {
                await DisplayHelper.DisplayAlert(ex);
            }
            catch (Exception)
            {
                await DisplayHelper.DisplayAlert("No se envió el email", "No fue posible enviar el email.\nPor favor, intentá nuevamente más tarde.");
            }
            finally
            {
                IsBusy = false;
            }
        }

        private bool EsEmailValido()
        {
            if (string.IsNullOrWhiteSpace(Email))
            {
                MensajeError = "Ingresá tu correo electrónico";
                return false;
            }

            if (!EmailHelper.ValidarEmail(Email.Trim()))
            {
                MensajeError = "El correo electrónico es inválido";
                return false;
            }

            if (Email.Trim().Equals(App.Sesion.Email, StringComparison.InvariantCultureIgnoreCase))
            {
                MensajeError = "El email ingresado no debe ser el mismo que el anterior";
                return false;
            }

            // The message is cleared only when every check passes, so each failure leaves its own
            // text.
            MensajeError = string.Empty;
            return true;
        }
    }
}
