/*
 * Reply to checking the email code. Besides Valido, it reports whether the address exists in UR or
 * TalsaVan, whether it is corporate, and client code and name.
 */
using Newtonsoft.Json;

namespace TalsaVan.Mobile.App.Services.Pelvelix.AltaDesafio
{
    public class RespuestaAltaEmailTokenDto
    {
        public bool Valido { get; set; }
        public bool ExisteEnUR { get; set; }
        public bool ExisteEnTalsaVan { get; set; }
        public bool EsCorporativo { get; set; }
        public int CodCliente { get; set; }
        public string RazonSocial { get; set; }
    }
}
