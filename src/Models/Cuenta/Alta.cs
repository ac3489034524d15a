/*
 * Holds the state of an account sign-up in progress and the data for its step-progress display.
 * Alta keeps holder, access, phone and questionnaire data as plain properties. Only the
 * availability flags for the DNI and questionnaire steps are observable, and setting them raises
 * change notification for PuedeRealizarDni and PuedeRealizarCuestionario. The computed properties
 * build their formatted values on each read and return empty text when the source is blank.
 * AltaProgreso starts with all three step colors light gray and both content sections hidden.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using TalsaVan.Mobile.App.Services.Pelvelix.AltaDesafio;
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.Utils.Helpers;
using System;
using System.Collections.Generic;

namespace TalsaVan.Mobile.App.Models.Cuenta;

/**
 * Modela una alta en curso
 */
public partial class Alta : ObservableObject
{
    //
    // Identificacion
    public int IdIdentificacion { get; set; }
    public EstadoAlta Estado { get; set; }

    //
    // Titular
    public string Documento { get; set; }
    public string Nombre { get; set; }
    public string Apellido { get; set; }
    public char Sexo { get; set; }
    public DateTime FechaVencimientoDni { get; set; }

    //
    // Acceso
    public string Clave { get; set; }
    public string Email { get; set; }
    public int EmailIntentos { get; set; }

    //
    // UR
    public bool ExisteEnUR { get; set; }
    public string RazonSocialUR { get; set; }
    public int CodCliente { get; set; }

    //
    // Celular
    public string CelularArea { get; set; }
    public string CelularNumero { get; set; }
    public int CelularIntentos { get; set; }
    public bool CelularValidado { get; set; }

    //
    // Datos para realizar el dni
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(PuedeRealizarDni))]
    bool nroTramiteDniDisponible;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(PuedeRealizarDni))]
    bool escaneoDniDisponible;
    public string NroTramiteDni { get; set; }

    //
    // Cuestionario
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(PuedeRealizarCuestionario))]
    bool cuestionarioDisponible;
    public bool CuestionarioAprobado { get; set; }
    public IList<RespuestaDto> RespuestasCuestionario { get; set; }

    #region PROPIEDADES CALCULADAS
    //
    // Propiedades calculadas
    public string Dni
    {
        get
        {
            if (string.IsNullOrWhiteSpace(Documento))
                return string.Empty;

            // A blank Documento gives empty text. Otherwise the value returned by
            // DocumentosHelper.ObtenerDni is turned into a string.
            return DocumentosHelper.ObtenerDni(Documento, false).ToString();
        }
    }
    public string NombreCompleto
    {
        get
        {
            // A blank Nombre gives empty text even when Apellido is set. A Nombre without a
            // surname is formatted on its own.
            if (string.IsNullOrWhiteSpace(Nombre))
                return string.Empty;

            if (string.IsNullOrWhiteSpace(Apellido))
                return Normalizaciones.FormatearNombre(Nombre);

            return Normalizaciones.FormatearNombreCompleto(Nombre, Apellido);
        }
    }
    public string CelularUltimosDigitos
    {
        get
        {
            if (string.IsNullOrWhiteSpace(CelularNumero))
                return string.Empty;

            // Returns the last four characters, so "1155667788" gives "7788".
            return CelularNumero.Substring(CelularNumero.Length - 4);
        }
    }
    /// <summary>
    /// Recomputed on each read. The generated NroTramiteDniDisponible and EscaneoDniDisponible
    /// setters raise its change notification, and CuestionarioDisponible does the same for
    /// PuedeRealizarCuestionario.
    /// </summary>
    public bool PuedeRealizarDni { get => NroTramiteDniDisponible || EscaneoDniDisponible; }
    public bool PuedeRealizarCuestionario { get => CuestionarioDisponible; }

    #endregion
}

/**
 * Modela el progreso del alta en curso
 */
public class AltaProgreso
{
    #region Propiedades

    public Color ColorPrimerPaso { get; set; }
    public Color ColorSegundoPaso { get; set; }
    public Color ColorTercerPaso { get; set; }
    public string Titulo { get; set; }
    public FontAttributes TituloFuente { get; set; }
    public bool MostrarContenidoTercerPaso { get; set; }
    public bool MostrarContenidoFinal { get; set; }

    #endregion

    #region Constructores

    /// <summary>
    /// Titulo and TituloFuente keep their default values until a caller sets them.
    /// </summary>
    public AltaProgreso()
    {
        ColorPrimerPaso = App.GetColor("ColorGrisClaro");
        ColorSegundoPaso = App.GetColor("ColorGrisClaro");
        ColorTercerPaso = App.GetColor("ColorGrisClaro");
        MostrarContenidoTercerPaso = false;
        MostrarContenidoFinal = false;
    }

    #endregion
}
