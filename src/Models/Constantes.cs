namespace TalsaVan.Mobile.App.Models;
public static class Constantes
{
    public static readonly string UrlServicioTalsaVan = "https://api.servicio.example/v2/api";
    public static readonly string UrlSitioTalsaVan = "https://sitio.servicio.example";

    public static readonly int MaxResultadoLocalizador = 29;

    public static readonly string ClaveTokenNotificacion = "TokenNotificacion";
    public static readonly string ClaveCuentaEliminada = "CuentaEliminada";


    public static readonly string EncryptionKey = "<ENCRYPTION_KEY>";
    public static readonly string EncryptionIV = "<ENCRYPTION_IV>";
}
