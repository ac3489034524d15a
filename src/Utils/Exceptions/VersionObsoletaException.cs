/*
 * Exception after which sign-in clears TokenUR and shows no alert.
 */
using System;

namespace TalsaVan.Mobile.App.Utils.Exceptions;

public class VersionObsoletaException : Exception
{
    public VersionObsoletaException(string message)
        : base(message)
    {
    }
}
