using System.Diagnostics.CodeAnalysis;

namespace TalsaVan.Mobile.App.Models.Cuenta;

/// <summary>
/// Clase utilizada para envíar datos entre pantallas en el proceso para recuperar la contraseña.
/// </summary>
[ExcludeFromCodeCoverage]
public class RecuperarClaveDatosDto
{
    public int IdUsuario { get; set; }
    public string Nombres { get; set; }
    public string Apellido { get; set; }
    public string Email { get; set; }
    public bool CelularConfirmado { get; set; }
    public bool FacebookConfirmado { get; set; }
    /// <summary>
    /// Set to true by the token screen once the code is accepted; while false, a valid code
    /// registers Area and Numero as the user's phone instead of generating a new password.
    /// </summary>
    public bool CelularValidado { get; set; }
    public TipoDocumentoEnum TipoDocumento { get; set; }
    public int NumeroDocumento { get; set; }
    /// <summary>
    /// Decides which token field the validation request fills and the wording shown for the
    /// destination.
    /// </summary>
    public RecuperoClaveMetodo Metodo { get; set; }
    public string CelularEnmascarado { get; set; }
    public string IdTransaccionPregunta { get; set; }
    public string IdLogin { get; set; }
    public string Area { get; set; }
    public string Numero { get; set; }
}
