/*
 * Holds app-wide values as read-only static fields. The service URL and the encryption key and IV
 * are read from environment variables once, when the class is initialized, and fall back to fixed
 * literals when a variable is unset.
 */
namespace TalsaVan.Mobile.App.Models;
public static class Constantes
{
    public static readonly string UrlServicioTalsaVan = Environment.GetEnvironmentVariable("TALSAVAN_URL_SERVICIO") ?? "https://api.servicio.example/v2/api";
    public static readonly string UrlSitioTalsaVan = "https://sitio.servicio.example";

    public static readonly int MaxResultadoLocalizador = 29;

    public static readonly string ClaveTokenNotificacion = "TokenNotificacion";
    public static readonly string ClaveCuentaEliminada = "CuentaEliminada";


    public static readonly string EncryptionKey = Environment.GetEnvironmentVariable("TALSAVAN_CLAVE_CIFRADO") ?? "<ENCRYPTION_KEY>";
    public static readonly string EncryptionIV = Environment.GetEnvironmentVariable("TALSAVAN_IV_CIFRADO") ?? "<ENCRYPTION_IV>";
}
