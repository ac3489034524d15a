/*
 * Builds the page from its XAML and makes the injected view model the binding source.
 */
using TalsaVan.Mobile.App.ViewModels.Cuenta;

namespace TalsaVan.Mobile.App.Views.Cuenta;

public partial class RecuperarClaveInicioPage : MasterContentPage
{
    public RecuperarClaveInicioPage(RecuperarClaveInicioViewModel vm)
    {
        InitializeComponent();
        // Set after InitializeComponent, once the markup's elements exist.
        BindingContext = vm;
    }
}
