namespace TalsaVan.Mobile.App.Services.Pelvelix.Usuario
{
    public class RespuestaRegistrarCelularDto
    {
        public bool TodoOk { get; set; }
    }
}
