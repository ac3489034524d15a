/*
 * Custom exception type whose three constructors pass their arguments unchanged to the base
 * Exception.
 */
using System;

namespace TalsaVan.Mobile.App.Utils.Exceptions;

public class LimiteUsoDiarioException : Exception
{
    public LimiteUsoDiarioException() { }

    public LimiteUsoDiarioException(string message)
        : base(message)
    {
    }

    /// <summary>
    /// Wraps a lower-level exception as InnerException, preserving its details.
    /// </summary>
    public LimiteUsoDiarioException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
