namespace TalsaVan.Mobile.App.Models.Cuenta;

/**
 * Modelo de datos de persistencia para información para recuperar la clave
 */
public class RecuperarClaveDatosDto
{
    #region Propiedades

    public int IdUsuario { get; set; }
    public string Documento { get; set; }
    public string Email { get; set; }
    public string Area { get; set; }
    public string Numero { get; set; }
    public bool CelularValidado { get; set; }
    /// <summary>
    /// Set only in the constructor: a phone exists only when both area code and number are
    /// non-blank.
    /// </summary>
    public bool CelularExistente { get; private set; }
    public bool EmailPermitido { get; set; }
    public RecuperoClaveMetodo Metodo { get; set; }
    public string NuevaClave { get; set; }
    public bool ResultadoExitoso { get; set; }

    #endregion

    #region Constructores
    /// <summary>
    /// Copies the chosen user's contact data; Metodo and NuevaClave are filled later in the
    /// recovery flow.
    /// </summary>
    public RecuperarClaveDatosDto(DatosUsuarioDto usuario)
    {
        IdUsuario = usuario.IdUsuario;
        Documento = usuario.Documento;
        Email = usuario.Email;
        Area = usuario.CodArea;
        Numero = usuario.Numero;
        CelularValidado = usuario.CelularValidado;
        EmailPermitido = usuario.EmailPermitido;
        // Starts as not successful until recovery completes.
        ResultadoExitoso = false;
        CelularExistente = !string.IsNullOrWhiteSpace(Area) && !string.IsNullOrWhiteSpace(Numero);
    }

    #endregion
}
