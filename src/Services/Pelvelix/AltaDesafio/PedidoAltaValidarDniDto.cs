/*
 * DNI data sent for validation. Both dates travel as plain strings, so their format is whatever
 * the caller writes. The two flags report whether the document was scanned and whether the phone
 * was validated.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.AltaDesafio
{
    public class PedidoAltaValidarDniDto
    {
        public int IdIdentificacion { get; set; }
        public string Documento { get; set; }
        public string Nombre { get; set; }
        public string Apellido { get; set; }
        public string Sexo { get; set; }
        public string FechaNacimiento { get; set; }
        public string NroTramite { get; set; }
        public string FechaEmision { get; set; }
        public string Ejemplar { get; set; }
        public bool Escaneado { get; set; }
        public bool CelularValidado { get; set; }
    }
}
