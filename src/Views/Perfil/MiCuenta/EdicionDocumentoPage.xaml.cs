/*
 * Page code-behind that loads its XAML layout, then binds it to the injected view model.
 */
using TalsaVan.Mobile.App.ViewModels;
using TalsaVan.Mobile.App.ViewModels.Perfil.MiCuenta;

namespace TalsaVan.Mobile.App.Views.Perfil.MiCuenta;

public partial class EdicionDocumentoPage : MasterContentPage
{
    public EdicionDocumentoPage(EdicionDocumentoViewModel vm)
    {
        InitializeComponent();

        // Set after InitializeComponent, so the XAML elements exist when their bindings resolve.
        BindingContext = vm;
    }
}
