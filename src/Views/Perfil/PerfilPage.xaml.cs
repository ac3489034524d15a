using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.ViewModels.Perfil;

namespace TalsaVan.Mobile.App.Views.Perfil;

public partial class PerfilPage : MasterContentPage
{
    #region Methods

    public PerfilPage(PerfilViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
        // Must follow InitializeComponent, since the named controls are only created there.
        BindearPropiedades(vm);
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Iniciar runs on every appearance, not only the first, so returning to this page reloads
        // the profile.
        await this.GetBindingContextViewModel<PerfilViewModel>().Iniciar();
    }

    /// <summary>
    /// Relación lógica entre los controles y las propiedades del viewmodel
    /// </summary>
    /// <param name="vm"></param>
    private void BindearPropiedades(PerfilViewModel vm)
    {
        // Se hace el binding de la variante de page, en la que solo se puede controlar el título de esta desde el viewModel
        lblTitulo!.Text = vm.Title;
        // Image has no Command property, so the tap reuses the share button's command.
        icoCompartir!.GestureRecognizers.Add(new TapGestureRecognizer { NumberOfTapsRequired = 1, Command = vm.CompartirAppCommand });
    }

    #endregion
}
