/*
 * Page code-behind that binds the injected view model, calls Iniciar on it each time the page
 * appears, and shows the request text's length out of 200 as it changes.
 */
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.ViewModels.Reclamos;

namespace TalsaVan.Mobile.App.Views.Reclamos;

public partial class TipoReclamoPage
{
    public TipoReclamoPage(TipoReclamoViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();
        var vm = this.GetBindingContextViewModel<TipoReclamoViewModel>();
        vm.Iniciar();
    }


    void solicitud_TextChanged(object sender, TextChangedEventArgs e)
    {
        var vm = this.GetBindingContextViewModel<TipoReclamoViewModel>();

        // The count comes from the view model's Solicitud, not from the event arguments; for
        // example, a 57-character request shows 57/200.
        lblCaracteres.Text = $"{vm.Solicitud.Length}/200";
    }


}
