// Phone stand-in, step 1: the device services that MAUI leaves unimplemented on plain net10.0 (they throw
// NotImplementedInReferenceAssemblyException there), used because no Android runs here. Only the members
// the app calls do something; Dispositivo.Iniciar plugs them in through MAUI's internal SetCurrent/SetDefault.
#pragma warning disable CS0612 // NamedSize: obsolete, yet XAML's FontSize="Medium" still asks the platform for it
using System.Globalization;
using System.Reflection;
using System.Reflection.Emit;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Media;
using Microsoft.Maui.Networking;

namespace System.Runtime.CompilerServices
{
    // Honoured by the runtime on the emitted assembly of Selector.Archivo: lets it override MAUI's internal reader.
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class IgnoresAccessChecksToAttribute(string assemblyName) : Attribute
    {
        public string AssemblyName => assemblyName;
    }
}

namespace Telefono
{
    class InfoDispositivo : IDeviceInfo
    {
        /// <summary>
        /// Fixed values: MAUI's DeviceInfo on Android reports the real device's model,
        /// manufacturer, name and OS version.
        /// </summary>
        public string Model => "Telefono";
        public string Manufacturer => "TalsaVan";
        public string Name => "Teléfono de consola";
        public string VersionString => "14";
        public Version Version => new(14, 0);
        public DevicePlatform Platform => DevicePlatform.Android;
        public DeviceIdiom Idiom => DeviceIdiom.Phone;
        public DeviceType DeviceType => DeviceType.Virtual;
    }

    class InfoApp(string version) : IAppInfo
    {
        public string PackageName => "com.talsavan.mobile.app";
        public string Name => "TalsaVan";
        public string VersionString => version;
        public Version Version => Version.TryParse(version, out var v) ? v : new Version(1, 0);
        public string BuildString => version;
        /// <summary>
        /// Does nothing here; MAUI opens the app's system settings page.
        /// </summary>
        public void ShowSettingsUI() { }
        /// <summary>
        /// Always Light here; MAUI reports the theme the system is using.
        /// </summary>
        public AppTheme RequestedTheme => AppTheme.Light;
        public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
    }

    class Red : IConnectivity
    {
        bool hay = true;

        /// <summary>
        /// Set by the phone rather than read from the system. Each set raises ConnectivityChanged,
        /// even when the value does not change.
        /// </summary>
        public bool Hay
        {
            get => hay;
            set
            {
                hay = value;
                ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs(NetworkAccess, ConnectionProfiles));
            }
        }

        public NetworkAccess NetworkAccess => hay ? NetworkAccess.Internet : NetworkAccess.None;
        public IEnumerable<ConnectionProfile> ConnectionProfiles => hay ? [ConnectionProfile.WiFi] : [];
        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }

    /// <summary>Android's font sizes for XAML's named sizes (FontSize="Medium"), a platform service of MAUI.</summary>
    class TamanosFuente : Microsoft.Maui.Controls.Internals.IFontNamedSizeService
    {
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            NamedSize.Body or NamedSize.Subtitle => 16,
            NamedSize.Caption => 12,
            NamedSize.Title => 24,
            NamedSize.Header => 96,
            _ => 14,
        };
    }

    /// <summary>Preferences kept as text in preferencias.json in the phone's data folder.</summary>
    class Preferencias(string archivo) : IPreferences
    {
        readonly Dictionary<string, Dictionary<string, string>> datos =
            File.Exists(archivo) ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(archivo)) : new();

        Dictionary<string, string> Grupo(string nombre) =>
            datos.TryGetValue(nombre ?? "", out var g) ? g : datos[nombre ?? ""] = new();

        void Guardar()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(archivo));
            File.WriteAllText(archivo, JsonSerializer.Serialize(datos));
        }

        public bool ContainsKey(string key, string sharedName) => Grupo(sharedName).ContainsKey(key);

        public void Remove(string key, string sharedName)
        {
            Grupo(sharedName).Remove(key);
            Guardar();
        }

        public void Clear(string sharedName)
        {
            Grupo(sharedName).Clear();
            Guardar();
        }

        public void Set<T>(string key, T value, string sharedName)
        {
            if (value == null)
                Grupo(sharedName).Remove(key);
            else
                Grupo(sharedName)[key] = value is DateTime f ? f.ToString("o") : Convert.ToString(value, CultureInfo.InvariantCulture);
            Guardar();
        }

        public T Get<T>(string key, T defaultValue, string sharedName) =>
            Grupo(sharedName).TryGetValue(key, out var texto)
                ? (T)Convert.ChangeType(texto, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T), CultureInfo.InvariantCulture)
                : defaultValue;
    }

    /// <summary>What the phone opens or shares: the screen prints it (Dispositivo.Avisar).</summary>
    class Lanzador : ILauncher, IShare
    {
        /// <summary>
        /// Always true here; MAUI asks the system whether any app can handle the URI.
        /// </summary>
        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
        public Task<bool> OpenAsync(Uri uri) => Abrir(uri.ToString());
        public Task<bool> OpenAsync(OpenFileRequest request) => Abrir(request.File.FullPath);
        public Task<bool> TryOpenAsync(Uri uri) => Abrir(uri.ToString());

        static Task<bool> Abrir(string que)
        {
            Dispositivo.Avisar($"se abre {que}");
            return Task.FromResult(true);
        }

        /// <summary>
        /// Prints a notice instead of opening the system share sheet, and completes at once.
        /// </summary>
        public Task RequestAsync(ShareTextRequest request)
        {
            Dispositivo.Avisar($"compartir «{request.Title}»: {request.Text} {request.Uri}".TrimEnd());
            return Task.CompletedTask;
        }

        public Task RequestAsync(ShareFileRequest request)
        {
            Dispositivo.Avisar($"compartir «{request.Title}»: {request.File.FullPath}");
            return Task.CompletedTask;
        }

        public Task RequestAsync(ShareMultipleFilesRequest request)
        {
            Dispositivo.Avisar($"compartir «{request.Title}»: {string.Join(", ", request.Files.Select(f => f.FullPath))}");
            return Task.CompletedTask;
        }
    }

    /// <summary>Camera, gallery and file picker: each waits for the file the user names (`archivo ruta`).</summary>
    class Selector : IMediaPicker, IFilePicker
    {
        /// <summary>
        /// Always true here; MAUI checks the device for a camera.
        /// </summary>
        public bool IsCaptureSupported => true;
        public Task<FileResult> CapturePhotoAsync(MediaPickerOptions options) => Dispositivo.PedirArchivo("cámara");
        public Task<FileResult> PickPhotoAsync(MediaPickerOptions options) => Dispositivo.PedirArchivo("galería");
        public Task<FileResult> PickAsync(PickOptions options) => Dispositivo.PedirArchivo("archivos");
        /// <summary>
        /// Returns a list of the single file the user names; the options, including any limit or
        /// file types, are ignored.
        /// </summary>
        public async Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions options) => [await PickPhotoAsync(options)];
        public Task<FileResult> PickVideoAsync(MediaPickerOptions options) => Dispositivo.PedirArchivo("galería");
        public async Task<List<FileResult>> PickVideosAsync(MediaPickerOptions options) => [await PickVideoAsync(options)];
        public Task<FileResult> CaptureVideoAsync(MediaPickerOptions options) => Dispositivo.PedirArchivo("cámara");
        public async Task<IEnumerable<FileResult>> PickMultipleAsync(PickOptions options) => [await PickAsync(options)];

        static readonly Dictionary<string, string> tipos = new(StringComparer.OrdinalIgnoreCase)
        {
            [".jpg"] = "image/jpeg", [".jpeg"] = "image/jpeg", [".png"] = "image/png", [".pdf"] = "application/pdf",
            [".xlsx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
            [".docx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
        };

        // FileResult reads through MAUI's internal PlatformOpenReadAsync, which throws on net10.0; this
        // subclass, emitted once, reads the file from disk.
        static readonly Lazy<ConstructorInfo> archivoElegido = new(() =>
        {
            var modulo = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("TelefonoArchivos"), AssemblyBuilderAccess.Run);
            modulo.SetCustomAttribute(new CustomAttributeBuilder(
                typeof(System.Runtime.CompilerServices.IgnoresAccessChecksToAttribute).GetConstructor([typeof(string)]), ["Microsoft.Maui.Essentials"]));
            var tipo = modulo.DefineDynamicModule("TelefonoArchivos").DefineType("ArchivoElegido", TypeAttributes.Public, typeof(FileResult));
            var ctor = tipo.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, [typeof(string), typeof(string)]);
            var il = ctor.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Ldarg_2);
            il.Emit(OpCodes.Call, typeof(FileResult).GetConstructor([typeof(string), typeof(string)]));
            il.Emit(OpCodes.Ret);
            var leer = tipo.DefineMethod("PlatformOpenReadAsync", MethodAttributes.Assembly | MethodAttributes.Virtual | MethodAttributes.HideBySig, typeof(Task<Stream>), Type.EmptyTypes);
            il = leer.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Call, typeof(FileBase).GetProperty(nameof(FileBase.FullPath)).GetMethod);
            il.Emit(OpCodes.Call, typeof(File).GetMethod(nameof(File.OpenRead), [typeof(string)]));
            il.Emit(OpCodes.Call, typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(typeof(Stream)));
            il.Emit(OpCodes.Ret);
            tipo.DefineMethodOverride(leer, typeof(FileBase).GetMethod("PlatformOpenReadAsync", BindingFlags.NonPublic | BindingFlags.Instance));
            return tipo.CreateType().GetConstructors()[0];
        });

        public static FileResult Archivo(string ruta) =>
            (FileResult)archivoElegido.Value.Invoke([Path.GetFullPath(ruta), tipos.GetValueOrDefault(Path.GetExtension(ruta), "application/octet-stream")]);
    }
}
