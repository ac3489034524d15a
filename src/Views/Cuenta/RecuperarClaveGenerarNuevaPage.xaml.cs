/*
 * Page that builds its XAML-defined controls and binds them to the view model passed into its
 * constructor.
 */
using TalsaVan.Mobile.App.ViewModels.Cuenta;

namespace TalsaVan.Mobile.App.Views.Cuenta;

public partial class RecuperarClaveGenerarNuevaPage : MasterContentPage
{
	public RecuperarClaveGenerarNuevaPage(RecuperarClaveGenerarNuevaViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
