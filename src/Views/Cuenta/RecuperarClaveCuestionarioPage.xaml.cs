/*
 * Binds the view model passed to the constructor and calls its Iniciar method whenever the page
 * appears.
 */
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.ViewModels.Cuenta;

namespace TalsaVan.Mobile.App.Views.Cuenta;

public partial class RecuperarClaveCuestionarioPage : MasterContentPage
{
    public RecuperarClaveCuestionarioPage(RecuperarClaveCuestionarioViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // OnAppearing can fire more than once, so Iniciar runs again each time the user returns to
        // this page.
        this.GetBindingContextViewModel<RecuperarClaveCuestionarioViewModel>().Iniciar();
    }
}
