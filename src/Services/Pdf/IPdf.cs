/*
 * Interface for deleting, saving from a MemoryStream, and showing a PDF identified by a document
 * and a name.
 */
using System.IO;

namespace TalsaVan.Mobile.App.Services.Pdf
{
    public interface IPdf
    {
        void EliminarPdf(string documento, string nombre);
        void GuardarPdf(string documento, string nombre, MemoryStream stream);
        void MostrarPdf(string documento, string nombre);
    }
}
