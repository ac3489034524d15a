/*
 * Wraps a NotificacionesDto for display by copying its fields in the constructor. Leida is
 * observable, so a change to the read state raises notification. The icon name, shortened text and
 * date label are computed on each read.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using TalsaVan.Mobile.App.Services.Pelvelix.Notificaciones;
using System;
using System.Globalization;

namespace TalsaVan.Mobile.App.Models.Notificaciones;

public partial class Notificacion : ObservableObject
{
    #region Propiedades

    public int Id { get; set; }
    public string Titulo { get; set; }
    public string TextoReducido { get; set; }
    public string Cuerpo { get; set; }
    public TipoNotificacion Tipo { get; set; }
    public string Icono
    {
        get
        {
            var icono = string.Empty;
            // A type without a case here gives an empty icon name.
            switch (Tipo)
            {
                case TipoNotificacion.Informativa:
                    icono = "ico_notificaciones_i";
                    break;
                case TipoNotificacion.Actualizacion:
                    icono = "ico_notificaciones_a";
                    break;
                case TipoNotificacion.Solicitud:
                    icono = "ico_notificaciones_s";
                    break;
            }
            return icono;
        }
    }
    [ObservableProperty]
    bool leida;
    public DateTime FechaAlta { get; set; }
    public string TextoFormateado
    {
        get
        {
            // Text longer than 87 characters is cut to 84 plus "...", which makes 87 in total. For
            // example, 100 characters become 84 plus "...", while exactly 87 characters stay
            // whole.
            if (TextoReducido.Length > 87)
                return $"{TextoReducido.Substring(0, 84)}...";
            return TextoReducido;
        }
    }
    public string FechaFormateada
    {
        get
        {
            // Only today's date gives "hoy". Every other date, including yesterday, shows the day
            // and abbreviated month under the es-ES culture, whatever the device culture is.
            if (FechaAlta.Date == DateTime.Today)
                return "hoy";
            return FechaAlta.ToString("d MMM", new CultureInfo("es-ES"));
        }
    }

    #endregion

    #region Constructores

    public Notificacion(NotificacionesDto notificacion)
    {
        Id = notificacion.Id;
        Titulo = notificacion.Titulo;
        TextoReducido = notificacion.TextoReducido;
        Cuerpo = notificacion.Cuerpo;
        Leida = notificacion.Leida;
        Tipo = notificacion.Tipo;
        FechaAlta = notificacion.FechaAlta;
    }

    #endregion
}
