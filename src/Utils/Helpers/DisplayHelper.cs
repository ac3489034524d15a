/*
 * Thin wrappers over Shell.Current.DisplayAlert that supply a default "Atención" title and an
 * "Aceptar" button. The Exception extensions show the exception's Message as the body. All of them
 * need an active Shell, because Shell.Current is used directly.
 */
namespace TalsaVan.Mobile.App.Utils.Helpers;
public static class DisplayHelper
{
    public static Task DisplayAlert(string message)
    {
        return Shell.Current.DisplayAlert("Atención", message, "Aceptar");
    }

    public static Task DisplayAlert(string title, string message)
    {
        return Shell.Current.DisplayAlert(title, message, "Aceptar");
    }

    /// <summary>
    /// Only this overload shows two buttons and returns which one was pressed, true meaning accept.
    /// </summary>
    public static Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
    {
        return Shell.Current.DisplayAlert(title, message, accept, cancel);
    }

    public static Task DisplayAlert(this Exception ex)
    {
        return Shell.Current.DisplayAlert("Atención", ex.Message, "Aceptar");
    }

    public static Task DisplayAlert(this Exception ex, string title)
    {
        return Shell.Current.DisplayAlert(title, ex.Message, "Aceptar");
    }
}
