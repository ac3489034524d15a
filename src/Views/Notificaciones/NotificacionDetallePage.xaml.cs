namespace TalsaVan.Mobile.App.Views.Notificaciones
{
    public partial class NotificacionDetallePage : global::Microsoft.Maui.Controls.ContentPage
    {
        
        /// <summary>
        /// The view model is supplied by the caller, so its creation and lifetime stay outside this
        /// page.
        /// </summary>
        public NotificacionDetallePage(global::TalsaVan.Mobile.App.ViewModels.Notificaciones.NotificacionDetalleViewModel vm)
        {
            InitializeComponent();
            // Set after InitializeComponent so the compiled bindings resolve against this view
            // model.
            BindingContext = vm;
        }
    }
}
