/*
 * Exception that the view models hand whole to DisplayHelper.DisplayAlert.
 */
using System;

namespace TalsaVan.Mobile.App.Utils.Exceptions;

public class SinInternetException : Exception
{
    public SinInternetException(string message)
        : base(message)
    {
    }
}
