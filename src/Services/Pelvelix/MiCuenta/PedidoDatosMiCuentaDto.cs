/*
 * Profile update request. FechaVencimientoDni is nullable so it can be left unset, and the address
 * uses the same DomicilioDto as the profile reply.
 */
using Newtonsoft.Json;
using System;

namespace TalsaVan.Mobile.App.Services.Pelvelix.MiCuenta
{
    public class PedidoDatosMiCuentaDto
    {
        public DateTime? FechaVencimientoDni { get; set; }
        public string Email { get; set; }
        public string Area { get; set; }
        public string Celular { get; set; }
        public DomicilioDto Domicilio { get; set; }
    }
}
