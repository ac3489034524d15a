/*
 * Builds the page's XAML layout, then binds it to the view model passed to the constructor.
 */
using TalsaVan.Mobile.App.Views; 
using TalsaVan.Mobile.App.ViewModels.Perfil.MiCuenta;

namespace TalsaVan.Mobile.App.Views.Perfil.MiCuenta;

public partial class EdicionDomicilioPage : MasterContentPage
{
    public EdicionDomicilioPage(EdicionDomicilioViewModel vm)
    {
        InitializeComponent();
        // Bindings declared in the XAML resolve against vm.
        BindingContext = vm;
    }
}
