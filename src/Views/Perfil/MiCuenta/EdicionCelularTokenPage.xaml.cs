/*
 * Binds the injected view model and moves focus through three code entries, advancing once an
 * entry holds non-blank text and releasing focus after the third.
 */
using TalsaVan.Mobile.App.ViewModels.Perfil.MiCuenta;

namespace TalsaVan.Mobile.App.Views.Perfil.MiCuenta;

public partial class EdicionCelularTokenPage : ContentPage
{
	public EdicionCelularTokenPage(EdicionCelularTokenViewModel vm)
	{
		InitializeComponent();
		BindingContext = vm;
	}

    private void entryPrimerCodigo_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Whitespace-only or cleared text leaves focus where it is, so deleting never moves back.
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
            // The third entry has no successor, so it releases focus instead.
            entryTercerDigito.Unfocus();
        }
    }
}
