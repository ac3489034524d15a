/*
 * Builds the XAML layout and binds it to the supplied AltaViewModel.
 */
using TalsaVan.Mobile.App.ViewModels.Cuenta;

namespace TalsaVan.Mobile.App.Views.Cuenta;

public partial class DesafioEmailCorporativoPage : ContentPage
{
	public DesafioEmailCorporativoPage(AltaViewModel vm)
	{
		InitializeComponent();
		// Set after InitializeComponent so the XAML bindings resolve against vm.
		BindingContext = vm;
	}
}
