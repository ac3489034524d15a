using Microsoft.Maui.Graphics;
using TalsaVan.Mobile.App.ViewModels.Cuenta;

namespace TalsaVan.Mobile.App.Views.Cuenta;

public partial class GeneracionClavePage : MasterContentPage {
    public GeneracionClavePage(GeneracionClaveViewModel vm) {
        // Builds the controls declared in this page's XAML before any view model is attached.
        InitializeComponent();
        
        // Bindings declared in the XAML resolve against the supplied view model.
        BindingContext = vm;
    }
}
