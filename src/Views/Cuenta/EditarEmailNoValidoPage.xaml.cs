/*
 * Builds the page's XAML content, then binds it to the view model passed in by the caller.
 */
using TalsaVan.Mobile.App.ViewModels.Cuenta;

namespace TalsaVan.Mobile.App.Views.Cuenta {
    
    
    public partial class EditarEmailNoValidoPage : MasterContentPage {
        
        public EditarEmailNoValidoPage(EditarEmailNoValidoViewModel vm) {
            this.InitializeComponent();
            // Bindings declared in the page's XAML resolve against this view model.
            this.BindingContext = vm;
        }
    }
}
