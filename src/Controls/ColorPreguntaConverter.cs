/*
 * Turns a question state into a brush for binding. The bound value is converted to an int and cast
 * to EstadoPregunta, then mapped to a color resource key that App.GetColor resolves. Converting
 * back is not supported.
 */
using TalsaVan.Mobile.App.Models;
using System;
using System.Globalization;

namespace TalsaVan.Mobile.App.Controls;

public class ColorPreguntaConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var estado = (EstadoPregunta)System.Convert.ToInt32(value);
        var colorKey = string.Empty;
        switch (estado)
        {
            case EstadoPregunta.Pendiente: colorKey = "ColorGris"; break;
            case EstadoPregunta.Respondiendo: colorKey = "ColorAmarillo"; break;
            case EstadoPregunta.Respondida: colorKey = "ColorVerde"; break;
            // Any state without its own case falls back to the same gray key as Pendiente.
            default: colorKey = "ColorGris"; break;
        }
        return new SolidColorBrush(App.GetColor(colorKey));
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
