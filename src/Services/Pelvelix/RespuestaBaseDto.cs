namespace TalsaVan.Mobile.App.Services.Pelvelix
{
    /// <summary>
    /// Base of the answers that say whether the server could do what was asked.
    /// </summary>
    public class RespuestaBaseDto
    {
        public bool TodoOk { get; set; }
    }
}
