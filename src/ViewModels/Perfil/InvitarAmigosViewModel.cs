/*
 * Lets the user share an invitation to the app: Compartir encrypts the session's Documento, adds
 * it as the t query parameter of the site's download link, and opens the system share sheet with a
 * fixed message.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Storage;
using TalsaVan.Mobile.App.ViewModels;
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.Utils.Helpers;
using TalsaVan.Mobile.App.Models;

namespace TalsaVan.Mobile.App.ViewModels.Perfil;

public partial class InvitarAmigosViewModel : BaseViewModel
{

    public InvitarAmigosViewModel()
    {
        Title = "Invitar Amigos";
    }

    [RelayCommand]
    private async Task Compartir()
    {
        try
        {
            IsBusy = true;
            // The link carries this encrypted value, not the raw Documento.
            var documento = Normalizaciones.EncriptarTexto(App.Sesion.Documento);
            await Share.Default.RequestAsync(new ShareTextRequest
            {
                Title = "TalsaVan",
                Text = "¡Hola! Registrate en TalsaVan y consultá tu informe de crédito gratis todas las veces que quieras. Descubrí la mejor manera de cuidar tu informe crediticio para tener mayor acceso al crédito y alcanzar tus metas personales.",
                Uri = Constantes.UrlSitioTalsaVan + $"/descargar?t={documento}"
            });
        }
        catch(Exception ex)
        {
            // Any failure, whether from encryption or from the share sheet, ends in the same
            // generic alert, and the finally block clears IsBusy in every case.
            await DisplayHelper.DisplayAlert("Ocurrió un error al compartir la app. Por favor, intentá más tarde.");
        }
        finally
        {
            IsBusy = false;
        }
    }
}
