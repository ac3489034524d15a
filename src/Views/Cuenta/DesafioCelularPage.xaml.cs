/*
 * Page whose constructor builds its XAML-defined view, then binds it to the supplied view model.
 */
namespace TalsaVan.Mobile.App.Views.Cuenta
{
    public partial class DesafioCelularPage : MasterContentPage
    {

        public DesafioCelularPage(ViewModels.Cuenta.DesafioCelularViewModel vm)
        {
            InitializeComponent();
            BindingContext = vm;
        }
    }
}
