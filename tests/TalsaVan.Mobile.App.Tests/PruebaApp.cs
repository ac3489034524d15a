using System.Windows.Input;
using Microsoft.AspNetCore.Builder;
using Microsoft.Maui.Controls.Handlers.Compatibility;
using Microsoft.Extensions.DependencyInjection;
using Pelvelix;
using Telefono;

namespace TalsaVan.Mobile.App.Tests;

// App.Sesion, Application.Current and Shell.Current are static: the tests that start the app run one after another.
[CollectionDefinition("App", DisableParallelization = true)]
public class ColeccionApp;

/// <summary>
/// Each test gets a fresh server stand-in (its data file, on the tests' port) and a fresh phone (new data folder, so no
/// session, and a new device id), with the app started as the phone starts it. The tests then act as a tap would.
/// </summary>
[Collection("App")]
public abstract class PruebaApp : IAsyncLifetime
{
    protected WebApplication Servidor;
    protected Estado Estado;
    protected string CarpetaTelefono = Directory.CreateTempSubdirectory("talsavan-prueba").FullName;

    public virtual async Task InitializeAsync()
    {
        Servidor = Pelvelix.Servidor.Construir([$"--PELVELIX_PUERTO={Entorno.Puerto}", $"--PELVELIX_BUZON={Path.Combine(CarpetaTelefono, "buzon.txt")}"]);
        await Servidor.StartAsync();
        Estado = Servidor.Services.GetRequiredService<Estado>();
        IniciarTelefono();
    }

    public async Task DisposeAsync()
    {
        Dispositivo.EsperarCalma(TimeSpan.FromSeconds(5));
        await Servidor.StopAsync();
        await Servidor.DisposeAsync();
    }

    /// <summary>Starts (or restarts) the app on the phone, keeping its data folder.</summary>
    protected void IniciarTelefono(string version = "1.0.0", string id = null)
    {
        Dispositivo.Iniciar(CarpetaTelefono, id ?? Guid.NewGuid().ToString("N"), version);
        Calma();
    }

    protected static void Calma() => Assert.True(Dispositivo.EsperarCalma(), "la app no se calmó");

    protected static Page Pagina => Dispositivo.PaginaActual;

    /// <summary>The page on the glass, which must be a T, and its view model.</summary>
    protected static T En<T>() where T : Page => Assert.IsType<T>(Pagina);

    protected static TVm Vm<TVm>() => Assert.IsAssignableFrom<TVm>(Dispositivo.EnUI(() => Pagina.BindingContext));

    /// <summary>Sets bound values on the UI thread, as typing does.</summary>
    protected static void Escribir(Action escribir) => Dispositivo.EnUI(escribir);

    /// <summary>A tap on what runs command, then the wait until the app settles.</summary>
    protected static void Tocar(ICommand comando, object parametro = null)
    {
        Dispositivo.EnUI(() => comando.Execute(parametro));
        Calma();
    }

    /// <summary>The alert on the glass; answering it closes it.</summary>
    protected static Alerta Alerta()
    {
        Assert.NotEmpty(Dispositivo.Alertas);
        return Dispositivo.Alertas[0];
    }

    protected static void Responder(bool aceptar = false)
    {
        Dispositivo.Responder(aceptar);
        Calma();
    }

    /// <summary>Logs in as a user does, from the first page (or the login page) to the Perfil tab.</summary>
    protected static void IniciarSesion(string documento, string clave)
    {
        if (Pagina is not Views.Cuenta.LoginPage)
            Tocar(Vm<ViewModels.MainViewModel>().ContinuarCommand);
        var login = Vm<ViewModels.Cuenta.LoginViewModel>();
        Escribir(() => login.Documento = documento);
        Tocar(login.LoginCommand);
        var loginClave = Vm<ViewModels.Cuenta.LoginClaveViewModel>();
        Escribir(() => loginClave.Clave = clave);
        Tocar(loginClave.IniciarSesionCommand);
        En<Views.Perfil.PerfilPage>();
    }

    /// <summary>A tap on a tab of the tab bar (from 0).</summary>
    protected static void TocarTab(int tab)
    {
        Dispositivo.EnUI(() => ((ShellRenderer)Shell.Current.Handler).BottomView.Tocar(tab));
        Calma();
    }

    /// <summary>The phone's back button.</summary>
    protected static void Volver()
    {
        Dispositivo.EnUI(() => ((IWindow)Dispositivo.Ventana).BackButtonClicked());
        Calma();
    }

    /// <summary>The last code that the server "sent" by e-mail or SMS.</summary>
    protected string UltimoCodigo() => Estado.Buzon.Mensajes.Last(m => m.Codigo != null).Codigo;
}
