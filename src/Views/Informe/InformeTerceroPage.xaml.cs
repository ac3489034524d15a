/*
 * Binds an injected view model and has it load the report each time the page appears.
 */
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.ViewModels.Informe;

namespace TalsaVan.Mobile.App.Views.Informe;

public partial class InformeTerceroPage : MasterContentPage
{
    public InformeTerceroPage(InformeTerceroViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // The task isn't awaited, so the page can show before loading finishes.
        this.GetBindingContextViewModel<InformeTerceroViewModel>().CargarInforme().GetAwaiter();
    }
}
