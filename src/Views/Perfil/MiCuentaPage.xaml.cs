/*
 * Shows an account page bound to the injected view model, and asks that view model to load account
 * data each time the page appears.
 */
using TalsaVan.Mobile.App.ViewModels.Perfil;
using TalsaVan.Mobile.App.Utils;

namespace TalsaVan.Mobile.App.Views.Perfil
{
    public partial class MiCuentaPage : MasterContentPage
    {
        public MiCuentaPage(MiCuentaViewModel vm)
        {
            InitializeComponent();
            this.BindingContext = vm;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The load task is started but not awaited, so OnAppearing returns before loading
            // finishes.
            this.GetBindingContextViewModel<MiCuentaViewModel>().CargarMiCuenta().GetAwaiter();
        }
    }
}
