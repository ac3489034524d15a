/*
 * Builds the page from its XAML layout, then binds it to the view model passed in by the caller.
 */
using TalsaVan.Mobile.App.ViewModels.Cuenta;

namespace TalsaVan.Mobile.App.Views.Cuenta
{
    public partial class RecuperarClaveVerificarEmailPage : MasterContentPage
    {
        public RecuperarClaveVerificarEmailPage(RecuperarClaveVerificarEmailViewModel vm)
        {
            InitializeComponent();
            BindingContext = vm;
        }
    }
}
