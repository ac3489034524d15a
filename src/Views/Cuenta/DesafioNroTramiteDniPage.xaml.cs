/*
 * Binds the injected view model as this page's binding context and has it refresh the view on
 * every navigation to the page.
 */
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.ViewModels.Cuenta;

namespace TalsaVan.Mobile.App.Views.Cuenta;

public partial class DesafioNroTramiteDniPage : MasterContentPage
{
	
	public DesafioNroTramiteDniPage(DesafioNroTramiteDniViewModel vm)
	{
		InitializeComponent();
		BindingContext = vm;
	}

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        // Runs on each arrival, including back navigation, so the view is refreshed again and not
        // only on first load.
        this.GetBindingContextViewModel<DesafioNroTramiteDniViewModel>().ActualizarVista();
    }
}
