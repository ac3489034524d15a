namespace TalsaVan.Mobile.App.Utils.Helpers;

public static class LocalizadorHelper
{
    /// <summary>
    /// Credit text shown before "para buscar informes de terceros", as "1 crédito" or "3 créditos";
    /// in capitals when mayusculas is true.
    /// </summary>
    public static string FormatearCreditos(int creditos, bool mayusculas)
    {
        var texto = creditos == 1 ? "1 crédito" : $"{creditos} créditos";
        return mayusculas ? texto.ToUpper() : texto;
    }
}
