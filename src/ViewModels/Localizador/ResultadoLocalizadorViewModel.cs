/*
 * Shows the results of a locator search, whose Datos arrive through Shell navigation under the key
 * DatosResultadoLocalizador. From here the user opens one result's detail page or goes to the
 * advanced search page, prefilled from the same Datos.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Models.Localizador;
using TalsaVan.Mobile.App.Views.Localizador;

namespace TalsaVan.Mobile.App.ViewModels.Localizador;

[QueryProperty(nameof(Datos), "DatosResultadoLocalizador")]
public partial class ResultadoLocalizadorViewModel : BaseViewModel
{
    #region Campos

    [ObservableProperty]
    private DatosResultadoLocalizadorDto datos;

    #endregion

    #region Metodos

    public ResultadoLocalizadorViewModel()
    {
        Title = "Resultados";
    }

    [RelayCommand]
    private async Task VerDetalle(ResultadoLocalizador resultado)
    {
        // The tapped result arrives as the command parameter and is handed on as the detail page's
        // navigation parameter.
        await Navegacion.IrAPagina<DetalleResultadoPage>(Navegacion.ArmarParametros(resultado));
    }

    [RelayCommand]
    private async Task BusquedaAvanzada()
    {
        // The advanced search starts from what was searched, so the user only adds filters.
        var datosBusqueda = new DatosBusquedaAvanzada
        {
            Documento = Datos.Documento,
            Denominacion = Datos.Denominacion
        };
        // Datos must already have been set by navigation, because the object above reads it
        // directly.
        await Navegacion.IrAPagina<BusquedaAvanzadaPage>(Navegacion.ArmarParametros(datosBusqueda));
    }

    #endregion
}
