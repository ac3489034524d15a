/*
 * Builds the page from its XAML and binds it to the view model supplied through the constructor.
 */
using TalsaVan.Mobile.App.ViewModels.Cuenta;

namespace TalsaVan.Mobile.App.Views.Cuenta;

public partial class EmailNoValidoPage : ContentPage
{
	public EmailNoValidoPage(EmailNoValidoViewModel vm)
	{
		InitializeComponent();

		BindingContext = vm;
	}
}
