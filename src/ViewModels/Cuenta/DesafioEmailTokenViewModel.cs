using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Models.Cuenta;
using TalsaVan.Mobile.App.Services.Pelvelix.AltaDesafio;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;
using TalsaVan.Mobile.App.Views.Cuenta;

namespace TalsaVan.Mobile.App.ViewModels.Cuenta;

public partial class DesafioEmailTokenViewModel(AltaDesafioService desafioService) : AltaViewModel
{
    [ObservableProperty] private string codigoPrimerDigito;
    [ObservableProperty] private string codigoSegundoDigito;
    [ObservableProperty] private string codigoTercerDigito;
    [ObservableProperty] private string mensajeError;

    [RelayCommand]
    private async Task ValidarCodigo()
    {
        try
        {
            var codigoVerificacion = CuentaHelper.ArmarCodigo(CodigoPrimerDigito, CodigoSegundoDigito, CodigoTercerDigito);
            if (!EsCodigoDeActivacionValido(codigoVerificacion))
                return;

            IsBusy = true;

            var pedido = new PedidoAltaEmailTokenDto
            {
                IdIdentificacion = Alta.IdIdentificacion,
                TokenEmail = codigoVerificacion
            };
            var respuesta = await desafioService.AltaEmailToken(pedido);
            if (!respuesta.Valido)
            {
                await DisplayHelper.DisplayAlert("El código de verificación es incorrecto.\nPor favor, intentá nuevamente.");
                await Navegacion.VolverAtras();
                return;
            }            

            if (respuesta.ExisteEnTalsaVan)
            {
                await DisplayHelper.DisplayAlert("Ya tenés un usuario.\nPor favor, intentá loguearte con el mismo.");
                await Navegacion.VolverHasta<LoginPage>();
                return;
            }

            Alta.ExisteEnUR = respuesta.ExisteEnUR;
            if ((respuesta.EsCorporativo || respuesta.ExisteEnUR) && !string.IsNullOrWhiteSpace(respuesta.RazonSocial))
            {
                Alta.RazonSocialUR = respuesta.RazonSocial?.Trim();
                Alta.CodCliente = respuesta.CodCliente;
            }            
            else
                Alta.Estado = EstadoAlta.Celular;            

            await Navegacion.IrAAltaDesafio();
        }
        catch (SinInternetException snEx)
        {
            await DisplayHelper.DisplayAlert(snEx);
        }
        catch (Exception ex)
        {
#if DEBUG
            await DisplayHelper.DisplayAlert(ex);
#endif
            await DisplayHelper.DisplayAlert("No fue posible validar el código de verificación.\nPor favor, intentá nuevamente.");
            await Navegacion.VolverAtras();
        }
        finally
        {
            IsBusy = false;
        }
    }

    private bool EsCodigoDeActivacionValido(string codigoVerificacion)
    {
        MensajeError = string.Empty;
        if (codigoVerificacion.Length < 3)
        {
            MensajeError = "Completá todos los casilleros con el código de verificación";
            return false;
        }

        return true;
    }
}
