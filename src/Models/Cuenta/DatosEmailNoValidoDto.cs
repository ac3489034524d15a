/*
 * Plain data holder with a query id, an email token, a document, an email, name fields, an
 * optional user id and a navigation flow. It has no behavior.
 */
using TalsaVan.Mobile.App.Models.Notificaciones;

namespace TalsaVan.Mobile.App.Models.Cuenta;

public class DatosEmailNoValidoDto
{
    public string IdConsultaVid { get; set; }

    public string TokenEmail { get; set; }

    public string Documento { get; set; }

    public string Email { get; set; }

    public string Nombre { get; set; }

    public string Apellido { get; set; }

    public int? IdUsuario { get; set; }

    public FlujoNavegacion Navegacion { get; set; }
}
