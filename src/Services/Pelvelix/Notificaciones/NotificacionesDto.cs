/*
 * One notification: title, short and full text, a read flag, a TipoNotificacion and a creation
 * time. FechaAlta is not nullable, so a missing value deserializes as DateTime.MinValue.
 */
using TalsaVan.Mobile.App.Models;
using Newtonsoft.Json;
using System;

namespace TalsaVan.Mobile.App.Services.Pelvelix.Notificaciones
{
    public class NotificacionesDto
    {
        public int Id { get; set; }
        public string Titulo { get; set; }
        public string TextoReducido { get; set; }
        public string Cuerpo { get; set; }
        public bool Leida { get; set; }
        public TipoNotificacion Tipo { get; set; }
        public DateTime FechaAlta { get; set; }
    }
}
