namespace TalsaVan.Mobile.App.Models.Documentacion;

/**
 * Objeto que modela información correspondiente a un formato de documentacion disponible
 */
public class FormatoDocumentacion
{
    /// <summary>
    /// Describes one accepted document format and whether it may span several pages.
    /// </summary>
    public string Formato { get; set; }

    public bool MultiplesPaginas { get; set; }
}
