/*
 * Page that builds its XAML layout, then binds it to the view model passed in.
 */
using TalsaVan.Mobile.App.ViewModels.Cuenta;

namespace TalsaVan.Mobile.App.Views.Cuenta;

public partial class RecuperarClaveCelularValidadoPage : ContentPage
{
    public RecuperarClaveCelularValidadoPage(RecuperarClaveViewModel vm)
    {
        InitializeComponent();
        // Set after InitializeComponent so the XAML-declared bindings resolve against this view
        // model.
        BindingContext = vm;
    }
}
