/*
 * Page for entering personal data, given its view model through the constructor; completing the
 * document entry moves focus to the name entry, and completing that moves it to the surname.
 */
using TalsaVan.Mobile.App.ViewModels.Cuenta;

namespace TalsaVan.Mobile.App.Views.Cuenta;

public partial class DesafioDatosPersonalesPage : MasterContentPage
{


    public DesafioDatosPersonalesPage(DesafioDatosPersonalesViewModel vm)
    {
        InitializeComponent();
        // The page's XAML bindings resolve against this view model.
        BindingContext = vm;
    }

    private void entryDocumento_Completed(object sender, EventArgs e)
    {
        entryNombre.Focus();
    }

    private void entryNombre_Completed(object sender, EventArgs e)
    {
        entryApellido.Focus();
    }

    private void entryApellido_Completed(object sender, EventArgs e)
    {
    }
}
