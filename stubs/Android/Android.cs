// Stand-in for the Android platform types (Android.App, Android.Content, Android.Provider, Android.Net,
// Android.Webkit, Android.Graphics) that DispositivoService, PdfService and TabbarBadgeRenderer call, used
// because the app is built for plain net10.0, without the Android SDK. Only the members those files call.
//
// The phone (stubs/Telefono) sets two environment variables, read on each call:
// - TALSAVAN_ID_DISPOSITIVO: the phone's id, which Settings.Secure.GetString(…, AndroidId) gives
//   (default "0123456789abcdef");
// - TALSAVAN_DATOS: the phone's data folder, which Context.GetExternalFilesDir(null) gives and creates
//   (default the folder "talsavan-telefono" under the temp folder).
// Context.StartActivity(intent) is the phone opening a file: it tells (Abierto) the file's path and MIME type.

namespace Android.App
{
    public class Application : global::Android.Content.Context
    {
        public static global::Android.Content.Context Context { get; } = new Application();
    }

    public class Activity : global::Android.Content.Context
    {
        // The app's only activity, which Platform.CurrentActivity gives.
        internal static Activity Actual { get; } = new Activity();
    }
}

namespace Android.Content
{
    public abstract class Context
    {
        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public string PackageName => "com.talsavan.mobile.app";

        public Java.IO.File GetExternalFilesDir(string type)
        {
            var datos = Environment.GetEnvironmentVariable("TALSAVAN_DATOS")
                ?? Path.Combine(Path.GetTempPath(), "talsavan-telefono");
            var carpeta = type == null ? datos : Path.Combine(datos, type);
            Directory.CreateDirectory(carpeta);
            return new Java.IO.File(carpeta);
        }

        /// <summary>Where opening a file is told: printed, unless the phone (stubs/Telefono) lists it with what it opens and shares.</summary>
        public static Action<string> Abierto { get; set; } = texto => Console.WriteLine($"[teléfono] {texto}");

        public void StartActivity(Intent intent)
        {
            // A chooser shows its title and opens the intent it wraps.
            var abre = intent.Destino ?? intent;
            Abierto($"{intent.Titulo ?? "Abrir"}: se abre {abre.Data?.Archivo} ({abre.Type})");
        }
    }

    public class ContentResolver
    {
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        ClearTop = 0x4000000,
        NewTask = 0x10000000,
    }

    public class Intent : IDisposable
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionChooser = "android.intent.action.CHOOSER";

        public Intent(string action) => Action = action;

        public string Action { get; }
        public ActivityFlags Flags { get; private set; }
        public global::Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }

        internal Intent Destino { get; private set; }
        internal string Titulo { get; private set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetDataAndType(global::Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser) { Destino = target, Titulo = title };

        public void Dispose()
        {
        }
    }
}

namespace Android.Provider
{
    public class Settings
    {
        public class Secure
        {
            public const string AndroidId = "android_id";

            public static string GetString(global::Android.Content.ContentResolver resolver, string name) =>
                name == AndroidId ? Environment.GetEnvironmentVariable("TALSAVAN_ID_DISPOSITIVO") ?? "0123456789abcdef" : null;
        }
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string texto;

        internal Uri(string texto, string archivo)
        {
            this.texto = texto;
            Archivo = archivo;
        }

        // The file on this machine that the uri points to.
        internal string Archivo { get; }

        public static Uri FromFile(Java.IO.File file) =>
            new Uri(new System.Uri(file.AbsolutePath).AbsoluteUri, file.AbsolutePath);

        public override string ToString() => texto;
    }
}

namespace Android.Webkit
{
    public class MimeTypeMap
    {
        static readonly Dictionary<string, string> tipos = new(StringComparer.OrdinalIgnoreCase) { ["pdf"] = "application/pdf" };

        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

        // As Android: the text after the last dot of the url's file name, or "" when the name has other
        // characters than letters, digits, '_', '.', '-', '(', ')' and '%'.
        public static string GetFileExtensionFromUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
                return "";
            var fragmento = url.LastIndexOf('#');
            if (fragmento > 0)
                url = url[..fragmento];
            var consulta = url.LastIndexOf('?');
            if (consulta > 0)
                url = url[..consulta];
            var nombre = url[(url.LastIndexOf('/') + 1)..];
            var punto = nombre.LastIndexOf('.');
            return nombre.Length > 0 && punto >= 0 && System.Text.RegularExpressions.Regex.IsMatch(nombre, @"^[a-zA-Z_0-9\.\-\(\)%]+$")
                ? nombre[(punto + 1)..]
                : "";
        }

        public string GetMimeTypeFromExtension(string extension) =>
            extension != null && tipos.TryGetValue(extension, out var tipo) ? tipo : null;
    }
}

namespace Android.Graphics
{
    public readonly struct Color
    {
        public Color(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }

        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable
    {
        public bool IsVisible { get; protected set; } = true;
    }
}
