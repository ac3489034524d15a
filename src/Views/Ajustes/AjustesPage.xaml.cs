/*
 * Page code-behind that builds its XAML layout, then binds it to the view model it receives.
 */
namespace TalsaVan.Mobile.App.Views.Ajustes;

public partial class AjustesPage : MasterContentPage
{
    public AjustesPage(ViewModels.Ajustes.AjustesViewModel vm)
    {
        InitializeComponent();

        BindingContext = vm;
    }
}
