/*
 * Builds a XAML-defined content page whose bindings read from the constructor-supplied view model.
 */
using TalsaVan.Mobile.App.ViewModels;

namespace TalsaVan.Mobile.App.Views;

public partial class LimiteUsuariosPage : ContentPage
{
	public LimiteUsuariosPage(AccesoDenegadoViewModel vm)
	{
		InitializeComponent();
		// Bindings declared in the page's markup resolve against this object.
		BindingContext = vm;
    }
}
