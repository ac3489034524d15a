/*
 * Builds the page from its XAML markup and binds it to the view model passed to its constructor.
 */
using TalsaVan.Mobile.App.ViewModels.Localizador;

namespace TalsaVan.Mobile.App.Views.Localizador;

public partial class DetalleResultadoPage : MasterContentPage
{
    public DetalleResultadoPage(DetalleResultadoViewModel vm)
    {
        InitializeComponent();
        // XAML bindings on this page resolve against this view model instance.
        BindingContext = vm;
    }
}
