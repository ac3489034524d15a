using System.Text.RegularExpressions;

namespace TalsaVan.Mobile.App.Utils.Helpers;

public static class EmailHelper
{
    private static readonly Regex regexEmail = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

    /// <summary>
    /// True when the text has the form usuario@dominio.ext. Callers check for a blank value first.
    /// </summary>
    public static bool ValidarEmail(string email)
    {
        return regexEmail.IsMatch(email);
    }
}
