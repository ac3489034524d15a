/*
 * Keeps the logged-in user's data in persistent preferences, under keys prefixed "Sesion.", so
 * every persisted property reads and writes through PreferenciasHelper at once instead of caching.
 * Each getter checks Existe before calling Traer, so a missing key yields null, 0 or false rather
 * than a stored value. PerfilCargado and DebeCargarMiCuenta live only in memory and start false in
 * each new instance. SesionIniciada treats a non-blank TokenUR as the login marker, and
 * LimpiarDatos blanks fields, raises SesionCerrada and then deletes the token and report keys.
 */
using TalsaVan.Mobile.App.Utils.Helpers;
using TalsaVan.Mobile.App.Models.Informe;

namespace TalsaVan.Mobile.App.Models;
public class Sesion
{
    #region key preferencias
    public string Documento
    {
        // A missing key returns null. After LimpiarDatos this returns an empty string instead,
        // because that method stores string.Empty under the key rather than removing it.
        get { return PreferenciasHelper.Existe("Sesion.Documento") ? PreferenciasHelper.Traer<string>("Sesion.Documento") : null; }
        set { PreferenciasHelper.Guardar("Sesion.Documento", value); }
    }

    public string Nombre
    {
        get { return PreferenciasHelper.Existe("Sesion.Nombre") ? PreferenciasHelper.Traer<string>("Sesion.Nombre") : null; }
        set { PreferenciasHelper.Guardar("Sesion.Nombre", value); }
    }

    public string Apellido
    {
        get { return PreferenciasHelper.Existe("Sesion.Apellido") ? PreferenciasHelper.Traer<string>("Sesion.Apellido") : null; }
        set { PreferenciasHelper.Guardar("Sesion.Apellido", value); }
    }

    public string Dni
    {
        get { return PreferenciasHelper.Existe("Sesion.Dni") ? PreferenciasHelper.Traer<string>("Sesion.Dni") : null; }
        set { PreferenciasHelper.Guardar("Sesion.Dni", value); }
    }

    public char? Sexo
    {
        // The cast to char? makes a missing key come back as null instead of the default char.
        get { return PreferenciasHelper.Existe("Sesion.Sexo") ? (char?)PreferenciasHelper.Traer<char>("Sesion.Sexo") : null; }
        set { PreferenciasHelper.Guardar("Sesion.Sexo", value); }
    }

    public string? Email
    {
        get { return PreferenciasHelper.Existe("Sesion.Email") ? PreferenciasHelper.Traer<string>("Sesion.Email") : null; }
        set { PreferenciasHelper.Guardar("Sesion.Email", value); }
    }

    public string Area
    {
        get { return PreferenciasHelper.Existe("Sesion.Area") ? PreferenciasHelper.Traer<string>("Sesion.Area") : null; }
        set { PreferenciasHelper.Guardar("Sesion.Area", value); }
    }

    public string Celular
    {
        get { return PreferenciasHelper.Existe("Sesion.Celular") ? PreferenciasHelper.Traer<string>("Sesion.Celular") : null; }
        set { PreferenciasHelper.Guardar("Sesion.Celular", value); }
    }

    public DateTime? FechaVencimientoDni
    {
        get { return PreferenciasHelper.Existe("Sesion.FechaVencimientoDni") ? PreferenciasHelper.Traer<DateTime?>("Sesion.FechaVencimientoDni") : null; }
        set { PreferenciasHelper.Guardar("Sesion.FechaVencimientoDni", value); }
    }

    /// <summary>
    /// The address fields, Sexo, FechaVencimientoDni, CelularValidado and CantidadDeNotificaciones
    /// are not written by LimpiarDatos, so their stored values stay in place after it runs.
    /// </summary>
    public string Calle
    {
        get { return PreferenciasHelper.Existe("Sesion.Calle") ? PreferenciasHelper.Traer<string>("Sesion.Calle") : null; }
        set { PreferenciasHelper.Guardar("Sesion.Calle", value); }
    }

    public string Numero
    {
        get { return PreferenciasHelper.Existe("Sesion.Numero") ? PreferenciasHelper.Traer<string>("Sesion.Numero") : null; }
        set { PreferenciasHelper.Guardar("Sesion.Numero", value); }
    }

    public string Piso
    {
        get { return PreferenciasHelper.Existe("Sesion.Piso") ? PreferenciasHelper.Traer<string>("Sesion.Piso") : null; }
        set { PreferenciasHelper.Guardar("Sesion.Piso", value); }
    }

    public string Depto
    {
        get { return PreferenciasHelper.Existe("Sesion.Depto") ? PreferenciasHelper.Traer<string>("Sesion.Depto") : null; }
        set { PreferenciasHelper.Guardar("Sesion.Depto", value); }
    }

    /// <summary>
    /// This is kept as a string, while ProvinciaDto.IdProvincia is an int, so comparing the two
    /// needs a conversion.
    /// </summary>
    public string IdProvincia
    {
        get { return PreferenciasHelper.Existe("Sesion.IdProvincia") ? PreferenciasHelper.Traer<string>("Sesion.IdProvincia") : null; }
        set { PreferenciasHelper.Guardar("Sesion.IdProvincia", value); }
    }

    public string Localidad
    {
        get { return PreferenciasHelper.Existe("Sesion.Localidad") ? PreferenciasHelper.Traer<string>("Sesion.Localidad") : null; }
        set { PreferenciasHelper.Guardar("Sesion.Localidad", value); }
    }

    public bool CelularValidado
    {
        // The && short-circuits, so a missing key reads as false without calling Traer.
        get { return PreferenciasHelper.Existe("Sesion.CelularValidado") && PreferenciasHelper.Traer<bool>("Sesion.CelularValidado"); }
        set { PreferenciasHelper.Guardar("Sesion.CelularValidado", value); }
    }

    public string TokenUR
    {
        // SesionIniciada tests this value, and EliminarPreferencias deletes its key outright.
        get { return PreferenciasHelper.Existe("Sesion.TokenUR") ? PreferenciasHelper.Traer<string>("Sesion.TokenUR") : null; }
        set { PreferenciasHelper.Guardar("Sesion.TokenUR", value); }
    }

    public DatosInforme? Informe
    {
        get { return PreferenciasHelper.Existe("Sesion.Informe") ? PreferenciasHelper.Traer<DatosInforme?>("Sesion.Informe") : null; }
        set { PreferenciasHelper.Guardar("Sesion.Informe", value); }
    }

    public int Creditos
    {
        // A missing key reads as 0, the same value LimpiarDatos stores explicitly.
        get { return PreferenciasHelper.Existe("Sesion.Creditos") ? PreferenciasHelper.Traer<int>("Sesion.Creditos") : 0; }
        set { PreferenciasHelper.Guardar("Sesion.Creditos", value); }
    }

    public int CantidadDeNotificaciones
    {
        get { return PreferenciasHelper.Existe("Sesion.CantidadDeNotificaciones") ? PreferenciasHelper.Traer<int>("Sesion.CantidadDeNotificaciones") : 0; }
        set { PreferenciasHelper.Guardar("Sesion.CantidadDeNotificaciones", value); }
    }
    #endregion

    #region key actual

    /// <summary>
    /// This is not persisted, so it is false after every app restart. LimpiarDatos also resets it.
    /// </summary>
    public bool PerfilCargado { get; set; }

    public bool DebeCargarMiCuenta { get; set; }
    #endregion

    #region eventos
    /// <summary>
    /// This is a public delegate field rather than an event, so any holder can replace it or invoke
    /// it. LimpiarDatos raises it with a null sender.
    /// </summary>
    public EventHandler<EventArgs> SesionCerrada;
    #endregion

    public Sesion()
    {
        DebeCargarMiCuenta = false;
    }

    /// <summary>
    /// Metodo que limpia las variables de la sesion del usuario logeado.
    /// </summary>
    public void LimpiarDatos()
    {
        // The keys get empty strings here rather than being removed, so the getters return "" and
        // not null afterwards.
        Documento = string.Empty;
        Dni = string.Empty;
        Nombre = string.Empty;
        Apellido = string.Empty;
        Email = string.Empty;
        Area = string.Empty;
        Celular = string.Empty;
        Creditos = 0;
        // Blanking the token first makes SesionIniciada return false before the handlers below
        // run.
        TokenUR = string.Empty;
        PerfilCargado = false;
        // The handlers run after the fields are blanked but before the TokenUR and Informe keys
        // are deleted, so a handler reading Informe still sees the stored report.
        SesionCerrada?.Invoke(null, new EventArgs());
        // After this the TokenUR getter returns null instead of "", and SesionIniciada stays false
        // in both cases.
        EliminarPreferencias();
    }
    
    /// <summary>
    /// Metodo que verifica si la sesion esta iniciada.
    /// </summary>
    /// <returns></returns>
    public bool SesionIniciada()
    {
        // IsNullOrWhiteSpace covers all three logged-out states: null after the key is deleted, ""
        // after LimpiarDatos, and whitespace. For example, a token of "  " counts as not logged
        // in.
        return !string.IsNullOrWhiteSpace(TokenUR);
    }

    /// <summary>
    /// Borra las claves TokenUR e Informe de las preferencias
    /// </summary>
    private void EliminarPreferencias()
    {
        if (PreferenciasHelper.Existe("Sesion.TokenUR"))
            PreferenciasHelper.Eliminar("Sesion.TokenUR");

        if (PreferenciasHelper.Existe("Sesion.Informe"))
            PreferenciasHelper.Eliminar("Sesion.Informe");
    }
}
