/*
 * Loads the page's XAML layout, then binds it to the supplied DesafioEmailViewModel instance.
 */
using TalsaVan.Mobile.App.ViewModels.Cuenta;

namespace TalsaVan.Mobile.App.Views.Cuenta;

public partial class DesafioEmailPage : MasterContentPage
{
    public DesafioEmailPage(DesafioEmailViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
