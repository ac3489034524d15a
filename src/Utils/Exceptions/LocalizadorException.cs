/*
 * Exception whose message LocalizadorViewModel.Buscar shows under the search field.
 */
using System;

namespace TalsaVan.Mobile.App.Utils.Exceptions;

public class LocalizadorException : Exception
{
    public LocalizadorException(string message)
        : base(message)
    {
    }
}
