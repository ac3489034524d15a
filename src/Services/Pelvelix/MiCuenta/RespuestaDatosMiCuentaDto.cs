/*
 * Holds the profile reply, the address type it shares with PedidoDatosMiCuentaDto, and the reply
 * to EnviarEmail.
 */
using Newtonsoft.Json;
using System;

namespace TalsaVan.Mobile.App.Services.Pelvelix.MiCuenta
{
    public class RespuestaDatosMiCuentaDto
    {
        public string Nombre { get; set; }
        public string Apellido { get; set; }
        /// <summary>
        /// Sexo is a single char here, while PedidoAltaValidarDniDto carries it as a string.
        /// </summary>
        public char Sexo { get; set; }
        public DateTime? FechaVencimientoDni { get; set; }
        public string Email { get; set; }
        public string Area { get; set; }
        public string Celular { get; set; }
        public DomicilioDto Domicilio { get; set; }
    }

    public class DomicilioDto
    {
        public string Calle { get; set; }
        public string Numero { get; set; }
        public string Piso { get; set; }
        public string Depto { get; set; }
        /// <summary>
        /// Nullable, so an address without a province deserializes as null instead of 0.
        /// </summary>
        public int? IdProvincia { get; set; }
        public string Localidad { get; set; }
    }

    /// <summary>
    /// Reply to EnviarEmail; its IdConsultaVid is the value PedidoMiCuentaEmailTokenDto has a field
    /// for.
    /// </summary>
    public class RespuestaMiCuentaEmailDto
    {
        public bool Enviado { get; set; }
        public string EmailPrefijo { get; set; }
        public bool Existe { get; set; }
        public string IdConsultaVid { get; set; }
        public bool EmailPermitido { get; set; }
    }
}
