/*
 * Exception that makes the searches clear the session and return to login.
 */
using System;

namespace TalsaVan.Mobile.App.Utils.Exceptions;

public class SesionVencidaException : Exception
{
    public SesionVencidaException(string message)
        : base(message)
    {
    }
}
