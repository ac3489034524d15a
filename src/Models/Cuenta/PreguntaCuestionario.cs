/*
 * Builds questionnaire view models from PreguntaDto data. Each question copies its text and
 * number, starts as Pendiente, and wraps each OpcionDto in an OpcionRespuesta. Every new
 * OpcionRespuesta starts unselected and enabled. Estado, Seleccionada and Habilitada are
 * observable, and setting Seleccionada also notifies NoSeleccionada.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using TalsaVan.Mobile.App.Services.Pelvelix.AltaDesafio;
using System.Collections.Generic;

namespace TalsaVan.Mobile.App.Models.Cuenta;

/**
 * Modela una pregunta del cuestionario
 */
public partial class PreguntaCuestionario : ObservableObject
{
    #region Propiedades

    public string Texto { get; set; }
    public int Numero { get; set; }
    public IList<OpcionRespuesta> Opciones { get; set; }
    [ObservableProperty]
    EstadoPregunta estado;

    #endregion

    #region Constructores

    public PreguntaCuestionario(PreguntaDto pregunta)
    {
        Texto = pregunta.Texto;
        Numero = pregunta.Numero;
        Opciones = new List<OpcionRespuesta>();
        // Pendiente is the state that ColorPreguntaConverter maps to the gray color.
        Estado = EstadoPregunta.Pendiente;
        // Options are added in the same order the DTO lists them.
        foreach (var opcion in pregunta.Opciones)
        {
            Opciones.Add(new OpcionRespuesta(opcion));
        }
    }

    #endregion
}

/**
 * Modela una opcion y es seleccionable
 */
public partial class OpcionRespuesta : ObservableObject
{
    #region Propiedades

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(NoSeleccionada))]
    bool seleccionada;
    [ObservableProperty]
    private bool habilitada;
    public int IdOpcion { get; set; }
    public string Texto { get; set; }
    public bool NoSeleccionada { get => !Seleccionada; }

    #endregion

    #region Constructores

    public OpcionRespuesta(OpcionDto opcion)
    {
        IdOpcion = opcion.IdOpcion;
        Texto = opcion.Texto;
        Seleccionada = false;
        Habilitada = true;
    }

    #endregion
}
