/*
 * A page that sets its injected view model as binding context and calls that view model's
 * Actualizar every time it appears.
 */
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.ViewModels.Localizador;

namespace TalsaVan.Mobile.App.Views.Localizador;
public partial class LocalizadorPage : MasterContentPage
{
    public LocalizadorPage(LocalizadorViewModel vm)
    {
        InitializeComponent();

        BindingContext = vm;
    }
	protected override void OnAppearing()
	{
		base.OnAppearing();

		// Reads back the view model the constructor set, so Actualizar reruns on each appearance.
		this.GetBindingContextViewModel<LocalizadorViewModel>().Actualizar();
	}
}
