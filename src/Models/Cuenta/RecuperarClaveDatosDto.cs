/*
 * Carries a user's password-recovery data between screens. The constructor copies the identity,
 * contact and validation fields from a DatosUsuarioDto and derives CelularExistente from them. The
 * other settable properties keep their defaults until other code sets them.
 */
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
    public bool CelularValidado { get; set; }
    public TipoDocumentoEnum TipoDocumento { get; set; }
    public int NumeroDocumento { get; set; }
    public RecuperoClaveMetodo Metodo { get; set; }
    public string CelularEnmascarado { get; set; }
    public string IdTransaccionPregunta { get; set; }
    public string IdLogin { get; set; }
    public string Area { get; set; }
    public string Numero { get; set; }
    public string Documento { get; set; }
    /// <summary>
    /// Has a private setter, so only the constructor fixes it, from the area and number present
    /// when the object is built.
    /// </summary>
    public bool CelularExistente { get; private set; }
    public bool EmailPermitido { get; set; }
    public string NuevaClave { get; set; }
    public bool ResultadoExitoso { get; set; }

    public RecuperarClaveDatosDto(DatosUsuarioDto usuario)
    {
        IdUsuario = usuario.IdUsuario;
        Documento = usuario.Documento;
        Email = usuario.Email;
        Area = usuario.CodArea;
        Numero = usuario.Numero;
        CelularValidado = usuario.CelularValidado;
        EmailPermitido = usuario.EmailPermitido;
        ResultadoExitoso = false;
        // True only when both Area and Numero hold non-blank text: Area "11" with Numero "" gives
        // false.
        CelularExistente = !string.IsNullOrWhiteSpace(Area) && !string.IsNullOrWhiteSpace(Numero);
    }
}
