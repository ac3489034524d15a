using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Models.Localizador;
using TalsaVan.Mobile.App.Views.Informe;

namespace TalsaVan.Mobile.App.ViewModels.Localizador;

[QueryProperty(nameof(Resultado), "ResultadoLocalizador")]
public partial class DetalleResultadoViewModel : BaseViewModel
{
    #region Campos

    [ObservableProperty]
    private ResultadoLocalizador resultado;

    [ObservableProperty]
    private bool sinDomicilios;

    #endregion

    #region Metodos

    public DetalleResultadoViewModel()
    {
        Title = "Detalle";
    }

    /// <summary>
    /// Runs when Shell sets the query property; a result without addresses shows "Sin Domicilio".
    /// </summary>
    partial void OnResultadoChanged(ResultadoLocalizador value)
    {
        SinDomicilios = value.Domicilios.Count == 0;
    }

    [RelayCommand]
    private async Task Consultar()
    {
        // The report page receives the same result under the same key.
        await Navegacion.IrAPagina<InformeTerceroPage>(Navegacion.ArmarParametros(Resultado));
    }

    #endregion
}
