/*
 * Keeps one process-wide list of document numbers in static state, created once by the static
 * constructor. Entries are appended in order, duplicates included, and stay until VaciarDocumentos
 * clears them.
 */
namespace TalsaVan.Mobile.App.Utils.Helpers;

public static class DocumentosReclamoHelper
{
    public static IList<int> ListaDocumentos { get; private set; }

    static DocumentosReclamoHelper()
    {
        ListaDocumentos = new List<int>();
    }

    public static void AgregarDocumento(int documento)
    {
        ListaDocumentos.Add(documento);
    }

    public static int CantidadDocumentos()
    {
        return ListaDocumentos.Count();
    }

    public static void VaciarDocumentos()
    {
        ListaDocumentos.Clear();
    }
}
