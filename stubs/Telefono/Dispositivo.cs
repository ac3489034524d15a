// Phone stand-in, step 2: starts the app as MAUI's Android platform does, used because no Android runs here.
// It owns the phone's UI thread (the dispatcher, MainThread and the SynchronizationContext), plugs in the
// device services of Servicios.cs, calls MauiProgram.CreateMauiApp(), takes IApplication from its services,
// calls CreateWindow, and gives the Window a handler whose MauiContext serves the app's services plus the
// keyed alert delegate ("Microsoft.Maui.Controls.DisplayAlert") that MAUI 10's AlertManager looks up. The
// window's page, and any later Application.MainPage, gets its handler from the app's handler registry (the
// Shell gets TabbarBadgeRenderer); a page whose registered handler is one of MAUI's, which cannot be built
// on net10.0, gets a bare one. The screen (Pantalla.cs) and the tests drive the app through this class.
// Settings: the data folder (TALSAVAN_DATOS), the device id (TALSAVAN_ID_DISPOSITIVO; both read by
// stubs/Android) and the app version (TALSAVAN_VERSION_APP).
#pragma warning disable CS0612 // NamedSize: obsolete, yet XAML's FontSize="Medium" still asks the platform for it
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Media;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Platform;
using TalsaVan.Mobile.App;

namespace Telefono;

/// <summary>An alert the app shows; it waits until Dispositivo.Responder answers it.</summary>
public class Alerta
{
    public string Titulo { get; init; }
    public string Mensaje { get; init; }
    public string Aceptar { get; init; }
    public string Cancelar { get; init; }
    internal TaskCompletionSource<bool> Respuesta { get; } = new();
}

public static class Dispositivo
{
    static readonly HiloUI ui = new();
    static int http;
    static DateTime ultimaRed;
    static Red red;
    static TaskCompletionSource<FileResult> archivo;

    static Dispositivo()
    {
        DispatcherProvider.SetCurrent(ui);
        typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.NonPublic | BindingFlags.Static)
            .Invoke(null, [(Func<bool>)(() => !ui.IsDispatchRequired), (Action<Action>)(a => ui.Dispatch(a))]);
        DiagnosticListener.AllListeners.Subscribe(new ObservadorHttp());
    }

    /// <summary>The app's window; its Page is the Shell, or whatever Application.MainPage was set to.</summary>
    public static Window Ventana { get; private set; }

    /// <summary>The window's services: the app's, plus the alert delegate.</summary>
    public static IServiceProvider Servicios { get; private set; }

    /// <summary>The page on the glass: the current page of the window's Shell or NavigationPage, or its page.</summary>
    public static Page PaginaActual => Ventana?.Page switch
    {
        Shell shell => shell.CurrentPage,
        IPageContainer<Page> contenedor => contenedor.CurrentPage,
        var pagina => pagina,
    };

    /// <summary>Open alerts, oldest first; the first one is on the glass.</summary>
    public static List<Alerta> Alertas { get; } = [];

    /// <summary>What the phone opened or shared (Launcher, Share, a file that the app opens), in order.</summary>
    public static List<string> Avisos { get; } = [];

    /// <summary>Exceptions that reached the UI thread unhandled (a real phone would close the app).</summary>
    public static List<Exception> Errores { get; } = [];

    /// <summary>Raised with each new entry of Avisos.</summary>
    public static event Action<string> Aviso;

    /// <summary>While a camera, gallery or file picker waits for the user: "cámara", "galería" or "archivos".</summary>
    public static string ArchivoPedido { get; private set; }

    public static bool HayRed
    {
        get => red.Hay;
        set => EnUI(() => red.Hay = value);
    }

    /// <summary>
    /// Starts the app (again, if it ran before in this process) on the phone's UI thread and returns its window.
    /// Null settings fall back to the environment variables, then to stubs/Android's defaults and version 1.0.0.
    /// </summary>
    public static Window Iniciar(string carpetaDatos = null, string idDispositivo = null, string versionApp = null)
    {
        carpetaDatos ??= Environment.GetEnvironmentVariable("TALSAVAN_DATOS") ?? Path.Combine(Path.GetTempPath(), "talsavan-telefono");
        Environment.SetEnvironmentVariable("TALSAVAN_DATOS", carpetaDatos);
        if (idDispositivo != null)
            Environment.SetEnvironmentVariable("TALSAVAN_ID_DISPOSITIVO", idDispositivo);
        versionApp ??= Environment.GetEnvironmentVariable("TALSAVAN_VERSION_APP") ?? "1.0.0";

        return EnUI(() =>
        {
            Alertas.Clear();
            archivo = null;
            ArchivoPedido = null;
            Fijar(typeof(DeviceInfo), "SetCurrent", new InfoDispositivo());
            Fijar(typeof(AppInfo), "SetCurrent", new InfoApp(versionApp));
            Fijar(typeof(Connectivity), "SetCurrent", red = new Red());
            Fijar(typeof(Preferences), "SetDefault", new Preferencias(Path.Combine(carpetaDatos, "preferencias.json")));
            var lanzador = new Lanzador();
            Fijar(typeof(Launcher), "SetDefault", lanzador);
            Fijar(typeof(Share), "SetDefault", lanzador);
            var selector = new Selector();
            Fijar(typeof(MediaPicker), "SetDefault", selector);
            Fijar(typeof(FilePicker), "SetDefault", selector);
            Android.Content.Context.Abierto = Avisar;
            DependencyService.RegisterSingleton<IFontNamedSizeService>(new TamanosFuente());
            // A start is a new process on a phone: the app's static session starts afresh (what it keeps is in Preferences).
            App.Sesion = new TalsaVan.Mobile.App.Models.Sesion();

            var mauiApp = MauiProgram.CreateMauiApp();
            var app = mauiApp.Services.GetRequiredService<IApplication>();
            var contexto = new MauiContext(Servicios = new ServiciosVentana(mauiApp.Services.CreateScope().ServiceProvider));
            foreach (var inicial in Servicios.GetServices<IMauiInitializeScopedService>())
                inicial.Initialize(Servicios);
            Ventana = (Window)app.CreateWindow(new ActivationState(contexto));
            var handler = new VentanaHandler();
            handler.SetMauiContext(contexto);
            Ventana.Handler = handler;
            ((IWindow)Ventana).Created();
            ((IWindow)Ventana).Activated();
            return Ventana;
        });
    }

    static void Fijar(Type clase, string metodo, object servicio) =>
        clase.GetMethod(metodo, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, [servicio]);

    /// <summary>Runs f on the phone's UI thread and waits for it (as a tap does; awaited work goes on after).</summary>
    public static T EnUI<T>(Func<T> f)
    {
        if (!ui.IsDispatchRequired)
            return f();

        T resultado = default;
        ExceptionDispatchInfo error = null;
        using var hecho = new ManualResetEventSlim();
        ui.Dispatch(() =>
        {
            try { resultado = f(); }
            catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
            finally { hecho.Set(); }
        });
        hecho.Wait();
        error?.Throw();
        return resultado;
    }

    public static void EnUI(Action a) => EnUI(() => { a(); return 0; });

    /// <summary>
    /// Waits (off the UI thread) until the UI work settles: nothing queued for the UI thread or the thread pool
    /// (where a request's answer is read before the app's await resumes), no HTTP request in flight, and the
    /// async work started there (async void handlers and commands) done, waiting for the user (an alert or a
    /// picker), or stuck (none started or ended, and no HTTP request ended, for 3 s, as an
    /// alert asked of a page that left the glass). False if it did not settle within max (default 60 s).
    /// </summary>
    public static bool EsperarCalma(TimeSpan? max = null)
    {
        var limite = DateTime.UtcNow + (max ?? TimeSpan.FromSeconds(60));
        var quietas = 0;
        while (DateTime.UtcNow < limite)
        {
            var esperaUsuario = Alertas.Count > 0 || ArchivoPedido != null;
            var calma = ui.Pendientes == 0 && Volatile.Read(ref http) == 0 && ThreadPool.PendingWorkItemCount == 0
                && (ui.EnCurso == 0 || esperaUsuario || DateTime.UtcNow - (ui.UltimoCambio > ultimaRed ? ui.UltimoCambio : ultimaRed) > TimeSpan.FromSeconds(3));
            quietas = calma ? quietas + 1 : 0;
            if (quietas == 5)
                return true;
            Thread.Sleep(20);
        }
        return false;
    }

    /// <summary>The user's answer to the alert on the glass: true for its accept button.</summary>
    public static void Responder(bool aceptar) => EnUI(() =>
    {
        var alerta = Alertas[0];
        Alertas.RemoveAt(0);
        alerta.Respuesta.SetResult(aceptar);
    });

    /// <summary>The file the user picks for the waiting picker; null or blank cancels.</summary>
    public static void ElegirArchivo(string ruta) => EnUI(() =>
    {
        var pedido = archivo;
        archivo = null;
        ArchivoPedido = null;
        pedido?.SetResult(string.IsNullOrWhiteSpace(ruta) ? null : Selector.Archivo(ruta));
    });

    internal static Task<FileResult> PedirArchivo(string origen) => EnUI(() =>
    {
        ArchivoPedido = origen;
        archivo = new TaskCompletionSource<FileResult>();
        return archivo.Task;
    });

    internal static void Avisar(string texto)
    {
        lock (Avisos)
            Avisos.Add(texto);
        Aviso?.Invoke(texto);
    }

    static Task<bool> MostrarAlerta(Page pagina, AlertArguments argumentos)
    {
        var alerta = new Alerta { Titulo = argumentos.Title, Mensaje = argumentos.Message, Aceptar = argumentos.Accept, Cancelar = argumentos.Cancel };
        EnUI(() => Alertas.Add(alerta));
        return alerta.Respuesta.Task;
    }

    /// <summary>A page's handler: the app's registered one, or a bare one where the registry has only MAUI's.</summary>
    static void DarHandler(IView vista, IMauiContext contexto)
    {
        if (vista is not Element elemento || elemento.Handler != null)
            return;

        if (!contexto.Handlers.GetHandlerType(vista.GetType()).Assembly.GetName().Name.StartsWith("Microsoft.Maui"))
        {
            vista.ToHandler(contexto);
        }
        else
        {
            var handler = new HandlerVacio();
            handler.SetMauiContext(contexto);
            elemento.Handler = handler;
        }

        if (vista is Shell shell)
        {
            // As Android's section renderer: the current section shows its content's page, which it makes
            // (from the ShellContent's template) and gives a handler.
            void Mostrar()
            {
                if (shell.CurrentItem?.CurrentItem?.CurrentItem is IShellContentController contenido)
                    DarHandler(contenido.GetOrCreateContent(), contexto);
                if (shell.CurrentPage != null)
                    DarHandler(shell.CurrentPage, contexto);
            }
            shell.Navigated += (_, _) => Mostrar();
            shell.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(Shell.CurrentItem) || e.PropertyName == nameof(Shell.CurrentState))
                    Mostrar();
            };
            Mostrar();
        }
    }

    sealed class VentanaHandler() : ElementHandler<IWindow, object>(
        new PropertyMapper<IWindow, VentanaHandler> { [nameof(IWindow.Content)] = (h, v) => DarHandler(v.Content, h.MauiContext) }, null)
    {
        protected override object CreatePlatformElement() => new();
    }

    sealed class HandlerVacio() : ViewHandler<IView, object>(new PropertyMapper<IView, HandlerVacio>())
    {
        protected override object CreatePlatformView() => new();
    }

    sealed class ServiciosVentana(IServiceProvider interno) : IKeyedServiceProvider
    {
        public object GetService(Type tipo) => interno.GetService(tipo);

        public object GetKeyedService(Type tipo, object clave) =>
            tipo == typeof(Func<Page, AlertArguments, Task<bool>>) && Equals(clave, "Microsoft.Maui.Controls.DisplayAlert")
                ? (Func<Page, AlertArguments, Task<bool>>)MostrarAlerta
                : ((IKeyedServiceProvider)interno).GetKeyedService(tipo, clave);

        public object GetRequiredKeyedService(Type tipo, object clave) =>
            GetKeyedService(tipo, clave) ?? throw new InvalidOperationException($"No service {tipo} with key {clave}.");
    }

    /// <summary>Counts HTTP requests in flight, so that EsperarCalma waits for them.</summary>
    sealed class ObservadorHttp : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(this);
        }

        public void OnNext(KeyValuePair<string, object> evento)
        {
            if (evento.Key == "System.Net.Http.HttpRequestOut.Start")
                Interlocked.Increment(ref http);
            else if (evento.Key == "System.Net.Http.HttpRequestOut.Stop")
                // HttpClient still reads the body after Stop, before the app's await resumes: the request counts a
                // moment longer, so that a settled UI is not seen in that gap.
                Task.Delay(200).ContinueWith(_ =>
                {
                    ultimaRed = DateTime.UtcNow;
                    Interlocked.Decrement(ref http);
                });
        }

        public void OnCompleted() { }
        public void OnError(Exception error) { }
    }

    /// <summary>
    /// The phone's UI thread: a queue run by one thread, which is MAUI's dispatcher for every thread and the
    /// thread's SynchronizationContext (so awaits come back to it, and async void work is counted).
    /// </summary>
    sealed class HiloUI : SynchronizationContext, IDispatcher, IDispatcherProvider
    {
        readonly BlockingCollection<Action> cola = [];
        readonly Thread hilo;
        int pendientes, enCurso;

        public HiloUI()
        {
            hilo = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var accion in cola.GetConsumingEnumerable())
                {
                    try { accion(); }
                    catch (Exception e)
                    {
                        Errores.Add(e);
                        Console.Error.WriteLine($"[teléfono] error no controlado: {e}");
                    }
                    finally { Interlocked.Decrement(ref pendientes); }
                }
            }) { IsBackground = true, Name = "UI del teléfono" };
            hilo.Start();
        }

        public int Pendientes => Volatile.Read(ref pendientes);
        public int EnCurso => Volatile.Read(ref enCurso);

        public bool IsDispatchRequired => Thread.CurrentThread != hilo;

        public bool Dispatch(Action accion)
        {
            Interlocked.Increment(ref pendientes);
            cola.Add(accion);
            return true;
        }

        public bool DispatchDelayed(TimeSpan demora, Action accion)
        {
            // Work that is due counts as queued while it waits (MAUI delays some of a navigation's work).
            Interlocked.Increment(ref pendientes);
            Task.Delay(demora).ContinueWith(_ =>
            {
                Dispatch(accion);
                Interlocked.Decrement(ref pendientes);
            });
            return true;
        }

        public IDispatcherTimer CreateTimer() => new Temporizador(this);

        public IDispatcher GetForCurrentThread() => this;

        public override void Post(SendOrPostCallback d, object estado) => Dispatch(() => d(estado));

        public override void Send(SendOrPostCallback d, object estado) => EnUI(() => d(estado));

        public DateTime UltimoCambio { get; private set; }

        public override void OperationStarted()
        {
            Interlocked.Increment(ref enCurso);
            UltimoCambio = DateTime.UtcNow;
        }

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref enCurso);
            UltimoCambio = DateTime.UtcNow;
        }

        public override SynchronizationContext CreateCopy() => this;
    }

    sealed class Temporizador(HiloUI ui) : IDispatcherTimer
    {
        Timer timer;

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => timer != null;
        public event EventHandler Tick;

        public void Start() => timer ??= new Timer(_ => ui.Dispatch(() =>
        {
            if (!IsRepeating)
                Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }
    }
}
