/*
 * Request body for EliminarCuenta: a numeric Motivo plus a DetalleMotivo string.
 */
namespace TalsaVan.Mobile.App.Services.Pelvelix.Usuario
{
    public class PedidoEliminarCuentaDto
    {
        public int Motivo { get; set; }
        public string DetalleMotivo { get; set; }
    }
}
