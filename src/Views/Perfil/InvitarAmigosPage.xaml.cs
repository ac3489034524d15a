/*
 * Builds the page from its XAML, then binds it to the view model passed into its constructor.
 */
using TalsaVan.Mobile.App.ViewModels.Perfil;

namespace TalsaVan.Mobile.App.Views.Perfil;

public partial class InvitarAmigosPage : ContentPage
{
    public InvitarAmigosPage(InvitarAmigosViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
