/*
 * Wraps the login string given at construction. When DocumentosHelper.EsCuit accepts it, Documento
 * returns it formatted by DocumentosHelper, and otherwise returns it unchanged.
 */
using TalsaVan.Mobile.App.Utils.Helpers;

namespace TalsaVan.Mobile.App.Models.Cuenta;

public class DatosLoginDto
{
    #region Propiedades

    private readonly string login;

    public string Documento
    {
        get
        {
            if (EsCuit)
                return DocumentosHelper.Formatear(login);
            return login;
        }
    }
    public bool EsCuit { get => DocumentosHelper.EsCuit(login); }

    #endregion

    #region Constructores

    public DatosLoginDto(string login)
    {
        this.login = login;
    }

    #endregion
}
