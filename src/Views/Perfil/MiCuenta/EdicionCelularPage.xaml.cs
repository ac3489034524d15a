/*
 * Builds the page from XAML and binds it to the view model passed to its constructor.
 */
using TalsaVan.Mobile.App.ViewModels.Perfil.MiCuenta;

namespace TalsaVan.Mobile.App.Views.Perfil.MiCuenta;

public partial class EdicionCelularPage : MasterContentPage
{
    public EdicionCelularPage(EdicionCelularViewModel vm)
    {
        InitializeComponent();
        // Set after InitializeComponent so the bindings declared in XAML resolve against this view
        // model.
        BindingContext = vm;
    }
}
