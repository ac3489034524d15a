/*
 * Holds the list of user records passed to its constructor, storing that reference as given.
 */
using System.Collections.Generic;

namespace TalsaVan.Mobile.App.Models.Cuenta;

public class DatosUsuarioAmbiguoDto
{
    #region Propiedades

    public IList<DatosUsuarioDto> Usuarios { get; set; }

    #endregion

    #region Constructores
    public DatosUsuarioAmbiguoDto(IList<DatosUsuarioDto> usuarios)
    {
        Usuarios = usuarios;
    }
    #endregion
}
