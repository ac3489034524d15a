/*
 * Shows a page whose XAML bindings read from the view model passed to its constructor.
 */
using TalsaVan.Mobile.App.ViewModels;

namespace TalsaVan.Mobile.App.Views;

public partial class AtencionAlClientePage : ContentPage
{
    public AtencionAlClientePage(AtencionAlClienteViewModel vm)
    {
        InitializeComponent();
        // Set after InitializeComponent, so the XAML-built controls bind to vm.
        BindingContext = vm;
    }
}
