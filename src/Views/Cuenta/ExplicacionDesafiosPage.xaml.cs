/*
 * Shows a page whose XAML bindings all read from the view model passed in.
 */
using TalsaVan.Mobile.App.ViewModels.Cuenta;

namespace TalsaVan.Mobile.App.Views.Cuenta;

public partial class ExplicacionDesafiosPage : ContentPage
{
    public ExplicacionDesafiosPage(AltaViewModel vm)
    {
        InitializeComponent();
        // Set after InitializeComponent, so the XAML elements exist before they bind.
        BindingContext = vm;
    }
}
