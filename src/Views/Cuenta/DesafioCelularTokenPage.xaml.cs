/*
 * Code-behind for a three-field code entry that binds the injected view model and moves focus
 * forward as each field gets text.
 */
using TalsaVan.Mobile.App.ViewModels.Cuenta;

namespace TalsaVan.Mobile.App.Views.Cuenta;

public partial class DesafioCelularTokenPage : MasterContentPage
{
	public DesafioCelularTokenPage(DesafioCelularTokenViewModel vm)
	{
		InitializeComponent();
        BindingContext = vm;
	}

    private void entryPrimerCodigo_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Blank or cleared text leaves focus where it is.
        if (!string.IsNullOrWhiteSpace(entryPrimerDigito.Text))
        {
            entrySegundoDigito.Focus();
        }
    }
    private void entrySegundoDigito_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (!string.IsNullOrWhiteSpace(entrySegundoDigito.Text))
        {
            entryTercerDigito.Focus();
        }
    }
    private void entryTercerDigito_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (!string.IsNullOrWhiteSpace(entryTercerDigito.Text))
        {
            // The last field has no next field, so it releases focus instead.
            entryTercerDigito.Unfocus();
        }
    }

}
