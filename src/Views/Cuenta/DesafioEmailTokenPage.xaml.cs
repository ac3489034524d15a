/*
 * Shows a page bound to the injected view model and moves focus through three digit entries as
 * each gets non-blank text, unfocusing the last.
 */
using Microsoft.Maui.Controls;
using TalsaVan.Mobile.App.ViewModels.Cuenta;

namespace TalsaVan.Mobile.App.Views.Cuenta;

public partial class DesafioEmailTokenPage : MasterContentPage
{
    public DesafioEmailTokenPage(DesafioEmailTokenViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }

    private void entryPrimerCodigo_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Blank or cleared text keeps focus here, so deleting a digit does not jump ahead.
        if (!String.IsNullOrWhiteSpace(entryPrimerDigito.Text))
            entrySegundoDigito.Focus();
    }

    private void entrySegundoDigito_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (!String.IsNullOrWhiteSpace(entrySegundoDigito.Text))
            entryTercerDigito.Focus();
    }

    private void entryTercerDigito_TextChanged(object sender, TextChangedEventArgs e)
    {
        // The last entry unfocuses instead of advancing.
        if (!String.IsNullOrWhiteSpace(entryTercerDigito.Text))
            entryTercerDigito.Unfocus();
    }
}
