/*
 * Saves, opens and deletes PDF files in a per-document folder under the app's external files
 * directory on Android. Each public method returns without action when the file name is blank,
 * then resolves the folder through ObtenerRuta, which also creates it. GuardarPdf overwrites any
 * existing file with the stream's bytes. MostrarPdf exposes the file through a FileProvider URI
 * and shows an app chooser. EliminarPdf removes the file, then removes the folder if nothing
 * remains in it.
 */
using AndroidX.Core.Content;

namespace TalsaVan.Mobile.App.Services.Pdf;

public class PdfService : IPdf
{
    private Android.Content.Context context
    {
        // This is evaluated on every access, so MostrarPdf needs a current foreground activity.
        get => Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
    }

    public void EliminarPdf(string documento, string nombre)
    {
        if (string.IsNullOrWhiteSpace(nombre))
        {
            return;
        }

        var path = ObtenerRuta(documento);
        var file = new Java.IO.File(System.IO.Path.Combine(path, nombre));
        if (file.Exists())
        {
            file.Delete();
        }
        // The folder is removed only when empty, so other PDFs for the same documento keep it
        // alive.
        if(System.IO.Directory.Exists(path) && !System.IO.Directory.EnumerateFileSystemEntries(path).Any())
        {
            System.IO.Directory.Delete(path);
        }        
    }

    public void GuardarPdf(string documento, string nombre,System.IO.MemoryStream stream)
    {
        if (string.IsNullOrWhiteSpace(nombre))
        {
            return;
        }

        var path = ObtenerRuta(documento);
        var file = new Java.IO.File(path, nombre);
        if (file.Exists())
        {
            file.Delete();
        }

        using var os = new Java.IO.FileOutputStream(file);
        // ToArray copies the whole MemoryStream buffer regardless of its current Position.
        os.Write(stream.ToArray());
        os.Flush();
    }

    public void MostrarPdf(string documento,string nombre)
    {
        if (string.IsNullOrWhiteSpace(nombre))
        {
            return;
        }

        var path = ObtenerRuta(documento);
        using var file = new Java.IO.File(path, nombre);
        file.SetReadable(true);

        // The authority is the package name plus ".fileprovider", which has to match a declared
        // FileProvider for GetUriForFile to succeed.
        var _uri = FileProvider.GetUriForFile(
            context,
            context.PackageName + ".fileprovider",
            file);

        // Primero obtenemos dos cosas propios ficheros
        string extension = Android.Webkit.MimeTypeMap.GetFileExtensionFromUrl(Android.Net.Uri.FromFile(file).ToString());
        string mimeType = Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension);

        using var intent = new Android.Content.Intent(Android.Content.Intent.ActionView);
        intent.AddFlags(Android.Content.ActivityFlags.ClearTop);
        intent.AddFlags(Android.Content.ActivityFlags.NewTask);
        intent.AddFlags(Android.Content.ActivityFlags.GrantReadUriPermission);
        intent.SetDataAndType(_uri, mimeType);

        context.StartActivity(Android.Content.Intent.CreateChooser(intent, "Seleccione una aplicación"));
    }

    private string ObtenerRuta(string documento)
    {
        var baseStorage = Android.App.Application.Context.GetExternalFilesDir(null).AbsolutePath;
        var path = new Java.IO.File($"{baseStorage}/{documento}");
        // Mkdir creates only the last path level and does nothing if the folder already exists.
        path.Mkdir();

        return path.Path;
    }

}
