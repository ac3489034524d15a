/*
 * Builds the page from its XAML and binds it to the passed-in view model.
 */
using TalsaVan.Mobile.App.ViewModels.Cuenta;

namespace TalsaVan.Mobile.App.Views.Cuenta;

public partial class LoginAmbiguoPage
{
	public LoginAmbiguoPage(LoginAmbiguoViewModel vm)
	{
		InitializeComponent();
		BindingContext = vm;
	}
}
