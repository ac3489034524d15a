/*
 * Builds the page from XAML, then binds its controls to the supplied view model.
 */
namespace TalsaVan.Mobile.App.Views.Cuenta;

public partial class LoginClavePage : MasterContentPage
{
    public LoginClavePage(ViewModels.Cuenta.LoginClaveViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
