/*
 * Drives the code-entry page: the injected view model becomes the binding context, and five
 * single-character entries advance focus in a fixed chain (first, second, third, fourth, fifth).
 * Each handler moves focus forward only after its entry holds non-whitespace text, and the fifth
 * entry releases focus.
 */
using TalsaVan.Mobile.App.ViewModels.Cuenta;

namespace TalsaVan.Mobile.App.Views.Cuenta;

public partial class RecuperarClaveTokenPage : MasterContentPage
{
    public RecuperarClaveTokenPage(RecuperarClaveTokenViewModel vm)
	{
		InitializeComponent();
        // Bindings declared in the page markup resolve against this view model.
        BindingContext = vm;
    }

    private void entryPrimerCodigo_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Clearing an entry or typing only whitespace leaves focus where it is, so deleting a
        // digit does not jump ahead.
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
            entryCuartoDigito.Focus();
        }
    }

    private void entryCuartoDigito_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (!string.IsNullOrWhiteSpace(entryCuartoDigito.Text))
        {
            entryQuintoDigito.Focus();
        }
    }

    private void entryQuintoDigito_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (!string.IsNullOrWhiteSpace(entryQuintoDigito.Text))
        {
            // The fifth entry is the end of the chain, so it drops focus rather than moving on.
            entryQuintoDigito.Unfocus();
        }
    }
}
