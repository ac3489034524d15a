/*
 * Page that takes its view model in the constructor and makes it the XAML binding source.
 */
using TalsaVan.Mobile.App.ViewModels.Perfil.MiCuenta;

namespace TalsaVan.Mobile.App.Views.Perfil.MiCuenta;

public partial class EdicionEmailPage : MasterContentPage
{
    public EdicionEmailPage(EdicionEmailViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
