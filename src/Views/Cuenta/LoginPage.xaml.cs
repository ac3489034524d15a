/*
 * Clears the login view model's Documento on the first appearance after the page was hidden,
 * unless Navegacion.LastPage is one of four login-related pages.
 */
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.ViewModels.Cuenta;

namespace TalsaVan.Mobile.App.Views.Cuenta;

public partial class LoginPage : MasterContentPage
{
    /// <summary>
    /// OnDisappearing sets this back to true, so the check runs once per showing.
    /// </summary>
    private bool esPrimeraAparicion = true;
    public LoginPage(LoginViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }

    protected override void OnAppearing()
    {
        if (!esPrimeraAparicion)
            return;

        esPrimeraAparicion = false;

        if (NoDebeLimpiar())
            return;

        this.GetBindingContextViewModel<LoginViewModel>().Documento = string.Empty;
    }

    protected override void OnDisappearing()
    {
        esPrimeraAparicion = true;
    }

    /// <summary>
    /// True keeps the entered Documento, for example when returning from LoginClavePage.
    /// </summary>
    private bool NoDebeLimpiar()
    {
        return Navegacion.LastPage is LoginPage
            || Navegacion.LastPage is LoginClavePage
            || Navegacion.LastPage is AtencionAlClientePage
            || Navegacion.LastPage is LimiteUsuariosPage;
    }
}
