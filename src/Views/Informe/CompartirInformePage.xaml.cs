/*
 * Builds the page's XAML-defined layout, then binds it to the view model passed into its
 * constructor.
 */
using TalsaVan.Mobile.App.ViewModels.Informe;

namespace TalsaVan.Mobile.App.Views.Informe;

public partial class CompartirInformePage : MasterContentPage
{
    public CompartirInformePage(CompartirInformeViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
