/*
 * Selectable option with a display text and a numeric code. Setting the observable Seleccionada
 * also raises change notification for its inverse, NoSeleccionada. Every new option starts
 * unselected.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace TalsaVan.Mobile.App.Models.Cuenta;


/**
 * Opciones del motivo por el que decide darse de baja
 */
public partial class OpcionMotivoBaja : ObservableObject
{
    #region Propiedades

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(NoSeleccionada))]
    bool seleccionada;
    public string Texto { get; set; }
    public int Codigo { get; set; }
    public bool NoSeleccionada { get => !Seleccionada; }

    #endregion

    #region Constructores

    public OpcionMotivoBaja()
    {
        Seleccionada = false;
    }

    #endregion
}
