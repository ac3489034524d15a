/*
 * Builds the XAML-defined page, then makes the view model passed to the constructor the source for
 * its bindings.
 */
using TalsaVan.Mobile.App.ViewModels.Reclamos;

namespace TalsaVan.Mobile.App.Views.Reclamos
{
    public partial class SubirDocumentoReclamoPage : MasterContentPage
    {
        public SubirDocumentoReclamoPage(SubirDocumentoReclamoViewModel vm)
        {
            InitializeComponent();
            BindingContext = vm;
        }
    }
}
