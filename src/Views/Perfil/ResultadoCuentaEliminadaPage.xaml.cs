/*
 * Builds the page's XAML layout and binds it to the view model passed in.
 */
using TalsaVan.Mobile.App.ViewModels.Perfil;

namespace TalsaVan.Mobile.App.Views.Perfil;

public partial class ResultadoCuentaEliminadaPage : ContentPage
{
    public ResultadoCuentaEliminadaPage(ResultadoCuentaEliminadaViewModel vm)
    {
        InitializeComponent();
        // Set after InitializeComponent, so the XAML bindings resolve against this view model.
        BindingContext = vm;
    }
}
