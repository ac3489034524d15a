/*
 * An Exception subtype that carries only the message it is given.
 */
using System;

namespace TalsaVan.Mobile.App.Utils.Exceptions;

public class ValidacionException : Exception
{
    public ValidacionException(string message)
        : base(message)
    {
    }
}
