/*
 * Page that builds its XAML layout, then binds it to the given view model.
 */
using TalsaVan.Mobile.App.ViewModels.Perfil.MiCuenta;

namespace TalsaVan.Mobile.App.Views.Perfil.MiCuenta;

public partial class EdicionRazonSocialPage : MasterContentPage
{
    public EdicionRazonSocialPage(EdicionRazonSocialViewModel vm)
    {
        InitializeComponent();
        // Set after InitializeComponent, so the XAML bindings resolve against this view model.
        BindingContext = vm;
    }
}
