/*
 * Builds the page from its XAML markup and binds that UI to the view model passed to the
 * constructor.
 */
using Microsoft.Maui.Controls;
using TalsaVan.Mobile.App.ViewModels.Cuenta;



namespace TalsaVan.Mobile.App.Views.Cuenta {
    public partial class AltaProgresoPage : MasterContentPage {
        public AltaProgresoPage(AltaProgresoViewModel vm) {
            InitializeComponent();
            // Set after the XAML tree is built, so the bindings declared in the markup pick up
            // this view model.
            BindingContext = vm;
        }
    }
}
