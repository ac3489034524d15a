using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Models.Cuenta;
using TalsaVan.Mobile.App.Services.Pelvelix.AltaDesafio;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;
using TalsaVan.Mobile.App.Views.Cuenta;

namespace TalsaVan.Mobile.App.ViewModels.Cuenta;

public partial class DesafioEmailViewModel(AltaDesafioService desafioService) : AltaViewModel
{
    [ObservableProperty] private string mensajeError;

    [RelayCommand]
    private async Task IngresarEmail()
    {
        try
        {
            if (!ValidarEmail())
                return;

            Alta.Email = Alta.Email.Trim();

            IsBusy = true;
                       
            var pedido = new PedidoAltaEmailDto
            {
                IdIdentificacion = Alta.IdIdentificacion,
                Email = Alta.Email
            };
            var respuesta = await desafioService.AltaEmail(pedido);
            if (!respuesta.EmailPermitido)
            {
                var parametros = new DatosEmailNoValidoDto
                {
                    Documento = Alta.Documento,
                    Email = Alta.Email,
                    Navegacion = FlujoNavegacion.Alta
                };
                await Navegacion.IrAPagina<EmailNoValidoPage>(Navegacion.ArmarParametros(parametros));
                return;
            }
            if (!respuesta.PuedeUsarEmail)
            {
                MensajeError = "El correo que estás ingresando ya se encuentra en uso. Probá con uno nuevo.";
                return;
            }            

            if (!respuesta.Enviado)
            {
                await DisplayHelper.DisplayAlert("No se envió el email", "No fue posible enviar el email.\nPor favor, intentá nuevamente más tarde.");
                return;
            }
            
            await Navegacion.IrAAltaDesafio();
        }
        catch (SinInternetException snEx)
        {
            await DisplayHelper.DisplayAlert(snEx);
        }
        catch (Exception ex)
        {
#if DEBUG
            await DisplayHelper.DisplayAlert("No se envió el email", ex.Message);
#endif
            await DisplayHelper.DisplayAlert("No se envió el email", "No fue posible enviar el email.\nPor favor, intentá nuevamente más tarde.");
        }
        finally
        {
            IsBusy = false;
        }
    }

    private bool ValidarEmail()
    {
        if (string.IsNullOrWhiteSpace(Alta.Email))
        {
            MensajeError = "Ingresá tu correo electrónico";
            return false;
        }
        else if (!EmailHelper.ValidarEmail(Alta.Email))
        {
            MensajeError = "El correo electrónico es inválido";
            return false;
        }

        MensajeError = string.Empty;
        return true;
    }
}
