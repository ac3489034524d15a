using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.ViewModels.Notificaciones;

namespace TalsaVan.Mobile.App.Views.Notificaciones;

public partial class NotificacionesPage : MasterContentPage
{
    public NotificacionesPage(NotificacionesViewModel vm)
    {
        InitializeComponent();
        // Set after InitializeComponent so the compiled bindings resolve against this view model.
        BindingContext = vm;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Runs on every appearance; the view model only fetches while its list is empty.
        await this.GetBindingContextViewModel<NotificacionesViewModel>().TraerNotificaciones();
    }

    private async void Notificaciones_Scrolled(object sender, ItemsViewScrolledEventArgs e)
    {
        var vm = this.GetBindingContextViewModel<NotificacionesViewModel>();
        // Scrolling raises many events; while a page is loading the list has not grown yet, so
        // the same last index would request the same page again.
        if (vm.IsBusy)
        {
            return;
        }

        // The view model asks for the next page only when the last loaded item is visible.
        await vm.TraerMasNotificaciones(e.LastVisibleItemIndex);
    }
}
