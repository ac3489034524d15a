// Stand-in for AndroidX.Core.Content.FileProvider, which PdfService calls, used because the app is built
// for plain net10.0, without AndroidX. The uri it gives keeps the file's path, which Context.StartActivity
// prints when the phone opens it.

namespace AndroidX.Core.Content
{
    public class FileProvider
    {
        public static global::Android.Net.Uri GetUriForFile(global::Android.Content.Context context, string authority, Java.IO.File file) =>
            new global::Android.Net.Uri($"content://{authority}{file.AbsolutePath}", file.AbsolutePath);
    }
}
