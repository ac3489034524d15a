/*
 * Holds a VID query identifier plus a key-value bag, which the constructor creates empty so it
 * starts non-null.
 */
namespace TalsaVan.Mobile.App.Models.Vid;
/// <summary>
/// Clase de consulta VID.
/// </summary>
public class ConsultaVid
{
    public string IdConsultaVid { get; set; }

    public IDictionary<string, object> DatosAdicionales { get; set; }

    public ConsultaVid()
    {
        DatosAdicionales = new Dictionary<string, object>();
    }
}
