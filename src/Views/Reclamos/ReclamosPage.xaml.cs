/*
 * Binds the injected view model as the page's binding context and calls its Iniciar method each
 * time the page appears.
 */
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.ViewModels.Reclamos;
using TalsaVan.Mobile.App.Views;

namespace TalsaVan.Mobile.App.Views.Reclamos;

public partial class ReclamosPage : MasterContentPage
{
    public ReclamosPage(ReclamosViewModel vm)
	{
		InitializeComponent();
        BindingContext = vm;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // OnAppearing fires on every return to this page, not just the first showing, so Iniciar
        // runs again each time.
        this.GetBindingContextViewModel<ReclamosViewModel>().Iniciar();
    }

}
