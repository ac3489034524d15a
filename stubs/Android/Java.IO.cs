// Stand-in for Java.IO.File and Java.IO.FileOutputStream, which PdfService calls, used because the app is
// built for plain net10.0, without the Android SDK. They work on this machine's file system; PdfService
// keeps its files in the phone's data folder (Context.GetExternalFilesDir, see Android.cs).

namespace Java.IO
{
    public class File : IDisposable
    {
        public File(string path) => Path = System.IO.Path.TrimEndingDirectorySeparator(path);

        public File(string parent, string child) : this(System.IO.Path.Join(parent, child))
        {
        }

        public string Path { get; }

        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        public bool Exists() => System.IO.File.Exists(Path) || Directory.Exists(Path);

        public bool Delete()
        {
            if (!System.IO.File.Exists(Path))
                return false;
            System.IO.File.Delete(Path);
            return true;
        }

        public bool Mkdir()
        {
            if (Exists())
                return false;
            Directory.CreateDirectory(Path);
            return true;
        }

        // Files here are readable already.
        public bool SetReadable(bool readable) => Exists();

        public void Dispose()
        {
        }
    }

    public class FileOutputStream : IDisposable
    {
        readonly FileStream flujo;

        public FileOutputStream(File file) => flujo = new FileStream(file.Path, FileMode.Create, FileAccess.Write);

        public void Write(byte[] buffer) => flujo.Write(buffer);

        public void Flush() => flujo.Flush();

        public void Dispose() => flujo.Dispose();
    }
}
