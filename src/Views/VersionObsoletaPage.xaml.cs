/*
 * Page that loads its XAML layout and binds it to the supplied view model.
 */
using TalsaVan.Mobile.App.ViewModels;
namespace TalsaVan.Mobile.App.Views;

public partial class VersionObsoletaPage : ContentPage
{
    public VersionObsoletaPage(VersionObsoletaViewModel vm)
    {
        InitializeComponent();
        // Set after InitializeComponent, so the loaded XAML bindings resolve against vm.
        BindingContext = vm;
    }
}
