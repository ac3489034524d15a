/*
 * Takes its view model as a constructor argument and makes it the page's binding context.
 */
using TalsaVan.Mobile.App.ViewModels.Cuenta;

namespace TalsaVan.Mobile.App.Views.Cuenta;

public partial class IdentidadNoValidaPage : ContentPage
{
	public IdentidadNoValidaPage(IdentidadNoValidaViewModel vm)
	{
		InitializeComponent();
		BindingContext = vm;
	}
}
