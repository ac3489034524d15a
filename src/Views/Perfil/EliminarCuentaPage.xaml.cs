/*
 * Account-deletion page bound to its injected view model, with a text-change handler that shows
 * how many characters of the detail have been typed.
 */
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.ViewModels.Perfil;

namespace TalsaVan.Mobile.App.Views.Perfil;

public partial class EliminarCuentaPage : MasterContentPage
{
	public EliminarCuentaPage(EliminarCuentaViewModel vm)
	{
		InitializeComponent();
		BindingContext = vm;
	}

    private void detalleMotivo_TextChanged(object sender, TextChangedEventArgs e)
    {
        var viewModel = this.GetBindingContextViewModel<EliminarCuentaViewModel>()!;

        // Reads the length from the view model's Detalle rather than the event args, so 45 typed
        // characters show "45/200".
        lblCaracteres.Text = $"{viewModel.Detalle.Length}/200";
    }
}
