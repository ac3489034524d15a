using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Models.Notificaciones;
using TalsaVan.Mobile.App.Services.Pelvelix.Notificaciones;
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;
using TalsaVan.Mobile.App.Views.Notificaciones;

namespace TalsaVan.Mobile.App.ViewModels.Notificaciones;

public partial class NotificacionesViewModel : BaseViewModel
{
    private readonly NotificacionService notificacionesService;

    private bool noHayMasNotificaciones;

    [ObservableProperty]
    private bool sinNotificaciones;

    public ObservableCollection<Notificacion> Notificaciones { get; set; }

    public NotificacionesViewModel(NotificacionService notificacionService)
    {
        notificacionesService = notificacionService;
        noHayMasNotificaciones = false;

        Notificaciones = new ObservableCollection<Notificacion>();
        Title = "Notificaciones";
        SinNotificaciones = false;

        // Subscribes to session close so the loaded list and the paging flag are reset for the
        // next user.
        App.Sesion.SesionCerrada += SesionCerrada;
    }

    public async Task TraerNotificaciones()
    {
        try
        {
            // Runs only the first load. Once items exist, re-entering the page keeps the list, and
            // further pages come only through TraerMasNotificaciones.
            if (Notificaciones.Count > 0)
            {
                return;
            }

            IsBusy = true;

            var respuesta = await notificacionesService.ObtenerNotificaciones();
            CargarNotificaciones(respuesta);
        }
        catch (SinInternetException ex)
        {
            await DisplayHelper.DisplayAlert(ex);
            return;
        }
        catch (Exception ex)
        {
            await DisplayHelper.DisplayAlert("No pudimos acceder a Notificaciones. Por favor, intentá nuevamente más tarde.");
            await Navegacion.IrAPerfil();
            return;
        }
        finally
        {
            IsBusy = false;
        }
    }

    public async Task TraerMasNotificaciones(int lastItemIndex)
    {
        try
        {
            // Only the last item in the list becoming visible triggers a new page. Any other index
            // is ignored.
            if (lastItemIndex != Notificaciones.Count - 1)
            {
                return;
            }

            // While a page is still on its way, the same last item asks for nothing more.
            if (noHayMasNotificaciones || IsBusy)
            {
                return;
            }

            IsBusy = true;
            // The server pages from the id of the last notification currently held.
            var ultimaNotificacion = Notificaciones[lastItemIndex];

            var pedido = new PedidoNotificacionesVerMasDto
            {
                IdUltimaNotificacion = ultimaNotificacion.Id
            };

            var respuesta = await notificacionesService.ObtenerMasNotificaciones(pedido);

            // A page with fewer than 10 items is treated as the end. For example, 7 items stops
            // paging, while 10 items allows another request when the end is reached again.
            if (respuesta.Notificaciones.Count <= 9)
            {
                //  Solo hay 10 notificaciones si se hizo visible el ultimo.
                noHayMasNotificaciones = true;
            }

            // An empty page adds nothing and leaves the badge as it was.
            if (respuesta.Notificaciones.Count == 0)
            {
                return;
            }
            
            CargarNotificaciones(respuesta);
        }
        catch (SinInternetException ex)
        {
            await DisplayHelper.DisplayAlert(ex);
            return;
        }
        catch (Exception ex)
        {
            await DisplayHelper.DisplayAlert("Ocurrió un error al cargar las notificaciones");
            return;
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand]
    private async Task VerDetalle(Notificacion notificacion)
    {
        await Navegacion.IrAPagina<NotificacionDetallePage>(Navegacion.ArmarParametros(notificacion));
    }
    
    private void CargarNotificaciones(RespuestaNotificacionesDto respuesta)
    {
        foreach (var item in respuesta.Notificaciones)
        {
            Notificaciones.Add(new(item));
        }

        SinNotificaciones = Notificaciones.Count == 0;

        // The unread count is recomputed from the whole loaded list, so unread items on pages not
        // yet fetched are not counted.
        App.Sesion.CantidadDeNotificaciones = Notificaciones.Count(n => !n.Leida);
        BadgeManager.ChangeValue(ShellTemplate.Notificaciones, App.Sesion.CantidadDeNotificaciones);
    }

    private void SesionCerrada(object sender, EventArgs e)
    {
        // The handler can fire after logout at any time, so it resets state only when the list
        // exists.
        if (Notificaciones is null)
        {
            return;
        }

        Notificaciones.Clear();
        noHayMasNotificaciones = false;
    }
}
