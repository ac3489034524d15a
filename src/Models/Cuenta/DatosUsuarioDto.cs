/*
 * Plain user record with identity, contact and phone fields. Its only derived member,
 * EmailOfuscado, returns empty text for a blank Email and otherwise returns
 * Normalizaciones.OfuscarEmail(Email), computed on every read.
 */
using TalsaVan.Mobile.App.Utils;
using System;

namespace TalsaVan.Mobile.App.Models.Cuenta;

public class DatosUsuarioDto
{
    #region Propiedades

    public int IdUsuario { get; set; }
    public string RazonSocial { get; set; }
    public string Nombre { get; set; }
    public string Apellido { get; set; }
    public string Documento { get; set; }
    public string Email { get; set; }
    public string CodArea { get; set; }
    public string Numero { get; set; }
    public bool CelularValidado { get; set; }
    public bool EmailPermitido { get; set; }
    public string EmailOfuscado 
    { 
        get
        {
            if (String.IsNullOrWhiteSpace(Email))
                return string.Empty;
            return Normalizaciones.OfuscarEmail(Email);
        } 
    }

    #endregion
}
