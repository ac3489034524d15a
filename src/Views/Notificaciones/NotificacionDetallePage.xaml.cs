/*
 * Builds the page from its XAML and binds it to the view model passed into the constructor.
 */
using TalsaVan.Mobile.App.ViewModels.Notificaciones;

namespace TalsaVan.Mobile.App.Views.Notificaciones
{
    public partial class NotificacionDetallePage : ContentPage
    {
        
        public NotificacionDetallePage(NotificacionDetalleViewModel vm)
        {
            InitializeComponent();
            // Bindings declared in the page's XAML read their values from this view model.
            BindingContext = vm;
        }
    }
}
