/*
 * Page that takes its view model through the constructor and binds its XAML to it.
 */
using TalsaVan.Mobile.App.ViewModels.Localizador;

namespace TalsaVan.Mobile.App.Views.Localizador;

public partial class ResultadoLocalizadorPage : ContentPage
{
    public ResultadoLocalizadorPage(ResultadoLocalizadorViewModel vm)
    {
        InitializeComponent();
        // Set after InitializeComponent so the loaded XAML bindings resolve against this view
        // model.
        BindingContext = vm;
    }
}
