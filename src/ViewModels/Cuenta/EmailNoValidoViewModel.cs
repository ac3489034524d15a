/*
 * Base for the rejected-email screens. It receives DatosEmailNoValido through navigation, derives
 * the title, button text and recovery flag from its flow, then raises DatosChanged so derived view
 * models can react.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Models.Cuenta;
using TalsaVan.Mobile.App.Views.Cuenta;

namespace TalsaVan.Mobile.App.ViewModels.Cuenta;

[QueryProperty(nameof(DatosEmailNoValido), nameof(DatosEmailNoValido))]
public partial class EmailNoValidoViewModel : AccesoDenegadoViewModel
{
    #region VARIABLES
    [ObservableProperty]
    private DatosEmailNoValidoDto datosEmailNoValido;

    /// <summary>
    /// This is true in the Alta flow or when arriving from the edit page, and then the button goes
    /// back instead of opening the edit page.
    /// </summary>
    private bool debeVolver;

    [ObservableProperty]
    private string textoBoton;

    [ObservableProperty]
    private bool esRecuperoClave;

    public EventHandler<DatosEmailNoValidoDto> DatosChanged;
    #endregion

    #region COMANDOS
    [RelayCommand]
    private async Task Salir()
    {
        if (debeVolver)
        {
            await Navegacion.VolverAtras();

            return;
        }

        // The same data is passed on, so the edit page gets the flow and the rejected address.
        var parametros = Navegacion.ArmarParametros(DatosEmailNoValido);

        await Navegacion.IrAPagina<EditarEmailNoValidoPage>(parametros);
    }
    #endregion

    #region FUNCIONES
    private string CargarTitulo(FlujoNavegacion navegacion)
    {
        // Flows without a title get an empty string.
        return navegacion switch
        {
            FlujoNavegacion.Alta => "Nuevo Usuario",
            FlujoNavegacion.Login => "Iniciar Sesión",
            FlujoNavegacion.RecuperoClave => "Recuperar Cuenta",
            _ => string.Empty,
        };
    }
    #endregion

    partial void OnDatosEmailNoValidoChanged(DatosEmailNoValidoDto value)
    {
        debeVolver = value.Navegacion == FlujoNavegacion.Alta || Navegacion.LastPage is EditarEmailNoValidoPage;
        Title = CargarTitulo(value.Navegacion);
        TextoBoton = debeVolver ? "VOLVER" : "EDITAR EMAIL";
        EsRecuperoClave = value.Navegacion == FlujoNavegacion.RecuperoClave;

        // This is raised last, so handlers already see the new Title, TextoBoton and
        // EsRecuperoClave.
        DatosChanged?.Invoke(this, value);
    }
}
