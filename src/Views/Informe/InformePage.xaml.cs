/*
 * Page bound to the injected InformeViewModel, which it asks to run CargarInforme whenever the
 * page appears.
 */
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.ViewModels.Informe;

namespace TalsaVan.Mobile.App.Views.Informe;

public partial class InformePage : MasterContentPage
{
    public InformePage(InformeViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Runs on every appearance, so returning to this page calls CargarInforme again.
        this.GetBindingContextViewModel<InformeViewModel>().CargarInforme();
    }
    
}
