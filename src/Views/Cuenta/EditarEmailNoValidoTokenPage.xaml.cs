/*
 * Code-behind for a page where a code is typed one digit per entry. Each TextChanged handler moves
 * focus to the next entry once the current one holds non-whitespace text, and clearing an entry
 * leaves focus where it is. The view model's EsRecuperoClave flag sets the code length: three
 * entries when false, five when true.
 */
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.ViewModels.Cuenta;

namespace TalsaVan.Mobile.App.Views.Cuenta;

public partial class EditarEmailNoValidoTokenPage : MasterContentPage
{
    public EditarEmailNoValidoTokenPage(EditarEmailNoValidoTokenViewModel vm)
    {
        InitializeComponent();
        // The third-digit handler reads this view model back from BindingContext, so it must stay
        // of this type.
        BindingContext = vm;
    }

    private void entryPrimerCodigo_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (!String.IsNullOrWhiteSpace(entryPrimerDigito.Text))
        {
            entrySegundoDigito.Focus();
        }
    }

    private void entrySegundoDigito_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (!String.IsNullOrWhiteSpace(entrySegundoDigito.Text))
        {
            entryTercerDigito.Focus();
        }
    }

    private void entryTercerDigito_TextChanged(object sender, TextChangedEventArgs e)
    {
        // With EsRecuperoClave true, focus passes on to the fourth and fifth entries. With it
        // false, the third digit ends the code and its entry loses focus.
        if (this.GetBindingContextViewModel<EditarEmailNoValidoTokenViewModel>().EsRecuperoClave)
        {
            if (!String.IsNullOrWhiteSpace(entryTercerDigito.Text))
            {
                entryCuartoDigito.Focus();
            }
        }
        else
        {
            if (!String.IsNullOrWhiteSpace(entryTercerDigito.Text))
            {
                entryTercerDigito.Unfocus();
            }
        }
    }

    private void entryCuartoDigito_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (!String.IsNullOrWhiteSpace(entryCuartoDigito.Text))
        {
            entryQuintoDigito.Focus();
        }
    }

    private void entryQuintoDigito_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (!String.IsNullOrWhiteSpace(entryQuintoDigito.Text))
        {
            // The fifth entry is the last, so it only unfocuses.
            entryQuintoDigito.Unfocus();
        }
    }
}
