/*
 * Loads the page's markup, then binds it to the view model supplied by its caller.
 */
using TalsaVan.Mobile.App.ViewModels.Perfil;

namespace TalsaVan.Mobile.App.Views.Perfil;

public partial class CambiarClavePage
{
    public CambiarClavePage(CambiarClaveViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
