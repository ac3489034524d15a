/*
 * Page that loads its XAML layout and binds it to the injected view model.
 */
using TalsaVan.Mobile.App.Views;
using TalsaVan.Mobile.App.ViewModels.Cuenta;

namespace TalsaVan.Mobile.App.Views.Cuenta;

public partial class RecuperarClaveResultadoPage : MasterContentPage
{
    public RecuperarClaveResultadoPage(RecuperarClaveResultadoViewModel vm)
    {
        InitializeComponent();
        // Set after InitializeComponent, so the XAML-created elements exist to inherit this
        // context.
        BindingContext = vm;
    }
}
