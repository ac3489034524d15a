/*
 * Page that takes its view model through the constructor and binds its XAML to it.
 */
using TalsaVan.Mobile.App.ViewModels.Localizador;

namespace TalsaVan.Mobile.App.Views.Localizador;

public partial class BusquedaAvanzadaPage : MasterContentPage
{
	public BusquedaAvanzadaPage(BusquedaAvanzadaViewModel vm)
	{
		InitializeComponent();
		BindingContext = vm;
	}
}
