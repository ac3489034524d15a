/*
 * Models locator search results. Each ResultadoLocalizador holds identity, activity, province and
 * age data plus a list of DomicilioLocalizador addresses. From these it derives display texts for
 * the age, for whether there is an activity, and for the address count. The constructor starts it
 * with an empty address list and empty address text.
 */
using System.Collections.Generic;

namespace TalsaVan.Mobile.App.Models.Localizador;

public class DomicilioLocalizador
{
    #region Propiedades

    public string Direccion { get; set; }
    public int IdProvincia { get; set; }
    public string Provincia { get; set; }
    public bool EsAfip { get; set; }
    public string Localidad { get; set; }

    public string ProvinciaFormateada
    {
        get
        {
            // A blank province is shown with a fixed no-address text instead of being left empty.
            if (string.IsNullOrWhiteSpace(Provincia))
                return "Sin domicilio fiscal";
            return Provincia;
        }
    }

    #endregion
}

public class ResultadoLocalizador
{
    #region Propiedades

    public string Documento { get; set; }
    public string DocumentoFormateado { get; set; }
    public string Denominacion { get; set; }
    public int IdActividad { get; set; }
    public string Actividad { get; set; }
    public int IdProvincia { get; set; }
    public List<DomicilioLocalizador> Domicilios { get; set; }
    public string Provincia { get; set; }
    public int? Edad { get; set; }
    public string TextoEdad
    {
        get
        {
            if (!Edad.HasValue)
                return string.Empty;
            // Singular only for exactly 1. For example, Edad 30 gives "(30 años)" and a null Edad
            // gives empty text.
            if (Edad == 1)
                return $"({Edad} año)";
            return $"({Edad} años)";
        }
        // This setter and the HayActividad setter discard their value, so both texts always come
        // from Edad and IdActividad. The constructor's assignment to TextoEdad has no effect.
        set { }
    }
    public bool HayActividad
    {
        get => IdActividad > 0;
        set { }
    }
    public string TextoDireccion { get; set; }
    public string CantidadDeDomicilios
    {
        get
        {
            // Zero addresses give "Sin domicilio", one gives "1 domicilio", and three give "3
            // domicilios".
            if (Domicilios.Count <= 0)
                return "Sin domicilio";
            if (Domicilios.Count <= 1)
                return "1 domicilio";
            return string.Format("{0} domicilios", Domicilios.Count);
        }
    }

    #endregion

    #region Constructores

    public ResultadoLocalizador()
    {
        Domicilios = new List<DomicilioLocalizador>();
        TextoDireccion = string.Empty;
        TextoEdad = string.Empty;
    }

    #endregion
}
