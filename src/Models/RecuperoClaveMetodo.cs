namespace TalsaVan.Mobile.App.Models;

/// <summary>
/// Enumerador consultar si la recuperación de la clave se realizó por email o celular
/// </summary>
public enum RecuperoClaveMetodo
{
    /// <summary>
    /// None has no matching token field, so building a validation request with it throws.
    /// </summary>
    None,
    Celular,
    Email
}
