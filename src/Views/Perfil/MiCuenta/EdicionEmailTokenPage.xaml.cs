/*
 * Code-behind for a code-entry page with three digit boxes: it binds the injected view model and
 * moves keyboard focus forward as each box receives text.
 */
using TalsaVan.Mobile.App.ViewModels.Perfil.MiCuenta;

namespace TalsaVan.Mobile.App.Views.Perfil.MiCuenta;

public partial class EdicionEmailTokenPage : MasterContentPage
{
    public EdicionEmailTokenPage(EdicionEmailTokenViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }

    private void entryPrimerCodigo_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Blank or whitespace-only text, such as after deleting the digit, leaves focus where it
        // is.
        if (!string.IsNullOrWhiteSpace(this.entryPrimerDigito.Text))
        {
            this.entrySegundoDigito.Focus();
        }
    }
    private void entrySegundoDigito_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (!string.IsNullOrWhiteSpace(this.entrySegundoDigito.Text))
        {
            this.entryTercerDigito.Focus();
        }
    }

    private void entryTercerDigito_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (!string.IsNullOrWhiteSpace(this.entryTercerDigito.Text))
        {
            // The third box is the last one, so focus is released rather than moved to another
            // box.
            this.entryTercerDigito.Unfocus();
        }
    }
}
