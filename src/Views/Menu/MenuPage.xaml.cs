/*
 * Shows the menu screen, bound to the injected MenuViewModel, and has that view model refresh each
 * time the page appears.
 */
using Microsoft.Maui.Controls;
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.ViewModels.Menu;

namespace TalsaVan.Mobile.App.Views.Menu
{
    public partial class MenuPage : MasterContentPage
    {
        public MenuPage(MenuViewModel vm)
        {
            InitializeComponent();
            BindingContext = vm;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, not only at construction, so the menu also refreshes
            // when the user navigates back to it.
            this.GetBindingContextViewModel<MenuViewModel>().Actualizar();
        }

    }
}
