using Microsoft.Extensions.DependencyInjection;
using TalsaVan.Mobile.App.Models.Cuenta;
using TalsaVan.Mobile.App.Utils.Helpers;
using TalsaVan.Mobile.App.Views;
using TalsaVan.Mobile.App.Views.Cuenta;
using TalsaVan.Mobile.App.Views.Perfil;

namespace TalsaVan.Mobile.App.Models;

/// <summary>
/// Clase static de navegacion.
/// </summary>
public static class Navegacion
{
    /// <summary>
    /// Metodo que muestra la pagina de inicio.
    /// </summary>
    public static async Task IrAInicio()
    {
        // A new AppShell drops every tab's stack before Menu or Login is chosen from the session
        // state.
        Application.Current.MainPage = new AppShell();

        if (App.Sesion.SesionIniciada())
        {
            await CambiarShellContent(ShellTemplate.Menu);
        }
        else
        {
            await CambiarShellContent(ShellTemplate.Login);
        }
    }

    /// <summary>
    /// Metodo que muestra la pagina de inicio de sesion.
    /// </summary>
    /// <returns></returns>
    public static Task IrALogin()
    {
        // LastPage records the page on screen before the switch, as IrAPagina does.
        LastPage = currentPage;
        return CambiarShellContent(ShellTemplate.Login);
    }

    /// <summary>
    /// Muestra la pagina de perfil.
    /// </summary>
    /// <returns></returns>
    public static Task IrAPerfil()
    {
        LastPage = currentPage;
        return CambiarShellContent(ShellTemplate.Perfil);
    }

    /// <summary>
    /// Muestra la pagina de informes.
    /// </summary>
    /// <returns></returns>
    public static Task IrAInforme()
    {
        LastPage = currentPage;
        return CambiarShellContent(ShellTemplate.Informe);
    }

    /// <summary>
    /// Muestra la pagina del localizador.
    /// </summary>
    /// <returns></returns>
    public static Task IrALocalizador()
    {
        LastPage = currentPage;
        return CambiarShellContent(ShellTemplate.Localizador);
    }

    /// <summary>
    /// Metodo que navega a difernte tab.
    /// </summary>
    /// <param name="tab"></param>
    /// <returns></returns>
    public static async Task CambiarTab(ShellTemplate tab, bool limpiarNavegacionTabActual)
    {
        // Menu and Login are root templates, not tabs, so they are rejected here.
        if (tab == ShellTemplate.Menu || tab == ShellTemplate.Login)
        {
            throw new Exception("Ocurrió un error.");
        }

        // Guardamos el tab en el que estamos trabajando para limpiar las paginas de navegacion luego de haber accedido a un nuevo tab.
        ShellSection? tabActual = null;
        // The section must be captured before switching, because afterwards CurrentItem points at
        // the new tab.
        if (limpiarNavegacionTabActual)
        {
            tabActual = Shell.Current.CurrentItem.CurrentItem;
        }

        await CambiarShellContent(tab);

        if (tabActual != null)
        {
            // Pops the previous tab only after the switch, leaving it at its root page for the
            // next visit.
            await tabActual.Navigation.PopToRootAsync();
        }
    }

    /// <summary>
    /// Metodo que navega a pagina de perfil para cambiar la clave, luego de recibir el token desde la notificacion.
    /// </summary>
    public static async Task CambiarClavePorNotificacion()
    {
        // Switching to Menu first clears the stack, so the change-password page is pushed onto a
        // fresh stack.
        await CambiarShellContent(ShellTemplate.Menu);
        await IrAPagina<CambiarClavePage>();
    }

    /// <summary>
    /// Metodo que limpia las paginas de navegacion de los TAB cuando cierra sesion.
    /// </summary>
    public static async Task LimpiarUsuarioNavegaciones()
    {
        // Does nothing when MainPage is not the shell, for example after
        // IrAResultadoCuentaEliminada installs a NavigationPage.
        if (!(Application.Current.MainPage is AppShell appShell))
        {
            return;
        }

        await appShell.LimpiarTabsNavegaciones();
    }

    /// <summary>
    /// Metodo que navega a la pagina de version no vigente.
    /// </summary>
    public static Task IrAVersionObsoleta()
    {
        return IrAPagina<VersionObsoletaPage>();
    }

    #region alta

    /// <summary>
    /// Shared by every registration step. IrAAlta must run first; otherwise alta is null and
    /// reading alta.Estado throws.
    /// </summary>
    static Alta alta;

    public static Task IrAAlta(string documento)
    {
        alta = new Alta();
        alta.Documento = documento;
        alta.Estado = EstadoAlta.NuevoUsuario;
        return IrAAltaDesafio();
    }

    public static Task IrAAltaDesafio()
    {
        // Every step page receives the same Alta instance under the key "Alta".
        Dictionary<string, object> parametros = new Dictionary<string, object>()
        {
            { nameof(Alta), alta },
        };

        switch (alta.Estado)
        {
            case EstadoAlta.NuevoUsuario:
                return IrAPagina<DesafioDatosPersonalesPage>(parametros);

            case EstadoAlta.Email:
                // Within one state, the next page depends on the current one: email, then token,
                // then corporate email. From any other page it starts at the email page.
                if (currentPage is DesafioEmailPage)
                {
                    return IrAPagina<DesafioEmailTokenPage>(parametros);
                }
                else if (currentPage is DesafioEmailTokenPage)
                {
                    return IrAPagina<DesafioEmailCorporativoPage>(parametros);
                }

                return IrAPagina<DesafioEmailPage>(parametros);

            case EstadoAlta.Celular:
                if (currentPage is DesafioCelularPage)
                {
                    return IrAPagina<DesafioCelularTokenPage>(parametros);
                }

                return IrAPagina<DesafioCelularPage>(parametros);

            case EstadoAlta.Dni:
                if (currentPage is DesafioNroTramiteDniPage)
                {
                    return IrAPagina<DesafioEscaneoDniPage>(parametros);
                }

                return IrAPagina<DesafioNroTramiteDniPage>(parametros);

            case EstadoAlta.Cuestionario:
                return IrAPagina<DesafioCuestionarioPage>(parametros);

            default:
                throw new Exception("No se reconoce el desafio.");
        }
    }

    public static Task IrAAltaProgreso()
    {
        return IrAPagina<AltaProgresoPage>(new Dictionary<string, object>()
        {
            { nameof(Alta), alta },
        });
    }

    public static Task IrAIdentidadNoValida()
    {
        return IrAPagina<IdentidadNoValidaPage>(new Dictionary<string, object>()
        {
            { nameof(Alta), alta },
        });
    }

    /// <summary>
    /// Metodo que navega a la pagina de resultado luego de eliminar la cuenta.
    /// </summary>
    /// <param name="services"></param>
    /// <param name="exito"></param>
    /// <returns></returns>
    public static async Task IrAResultadoCuentaEliminada(IServiceProvider services, bool exito)
    {
        // The result flag is saved before MainPage is replaced. The page comes from the service
        // provider.
        PreferenciasHelper.Guardar(Constantes.ClaveCuentaEliminada, exito);
        var paginaResultado = services.GetService<ResultadoCuentaEliminadaPage>();
        Application.Current.MainPage = new NavigationPage(paginaResultado);
        await Task.FromResult(true);
    }

    #endregion

    #region recuperar clave
    /// <summary>
    /// Metodo que navega hacia la visual de resultado de recupero de clave.
    /// </summary>
    /// <param name="datos"></param>
    /// <returns></returns>
    public static Task IrAClaveResultado(RecuperarClaveDatosDto datos)
    {
        // ArmarParametros keys this DTO as "RecuperarClaveDatos".
        return IrAPagina<RecuperarClaveResultadoPage>(ArmarParametros(datos));
    }
    #endregion

    #region navegacion gral

    /// <summary>
    /// Metodo que navega a una pagina desde la pila de NavigationPage.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public static Task IrAPagina<T>() where T : Page
    {
        LastPage = currentPage;
        // The route is the class name, so Shell resolves it only if a route of that exact name is
        // registered.
        return Shell.Current.GoToAsync(typeof(T).Name, true);
    }

    /// <summary>
    /// Metodo que navega a una pagina desde la pila de NavigationPage.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="parametros">Diccionario de parametros accesibles en la pagina o VM de destino.</param>
    /// <returns></returns>
    public static Task IrAPagina<T>(IDictionary<string, object> parametros) where T : Page
    {
        LastPage = currentPage;
        return Shell.Current.GoToAsync(typeof(T).Name, true, parametros);
    }

    /// <summary>
    /// Metodo que vuelve a la pagina anterior de la pila de NavigationPage.
    /// </summary>
    public static Task VolverAtras()
    {
        return Shell.Current.GoToAsync("..", true);
    }

    /// <summary>
    /// Metodo que navega hacia atrás hasta llegar a la pagina.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public static Task VolverHasta<T>() where T : Page
    {
        string pageName = GetPageName<T>();
        // This is a substring match on the root route. A match jumps with an absolute "///" route,
        // which replaces the whole stack.
        bool pageExistsAtRoot = shellCurrentRoot.Route.IndexOf(pageName) > -1;
        string route = string.Empty;
        if (!pageExistsAtRoot)
        {
            T pageInstance = Shell.Current.Navigation.Find<T>();
            if (pageInstance == null)
            {
                // Find uses SingleOrDefault, so two pages of type T on the stack throw
                // InvalidOperationException.
                throw new ApplicationException("No se encontro la pagina solicitada en la navegacion.");
            }

            // Adds one "../" for each page above the target, walking down from the top. Stack
            // [root, A, B, C] with target A gives "../../". The loop never looks below index 1.
            int index = Shell.Current.Navigation.NavigationStack.ToList().Count - 1;
            while (index > 1)
            {
                if (Shell.Current.Navigation.NavigationStack[index] == pageInstance)
                {
                    break;
                }
                else
                {
                    index--;
                    route = $"{route}../".Trim();
                }
            }
        }
        else
        {
            route = $"///{pageName}";
        }

        return Shell.Current.GoToAsync(route, true);
    }

    /// <summary>
    /// Metodo que navega hacia atrás hasta llegar a la pagina.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="parametros">Diccionario de parametros accesibles en la pagina o VM de destino.</param>
    /// <returns></returns>
    public static Task VolverHasta<T>(IDictionary<string, object> parametros) where T : Page
    {
        string pageName = GetPageName<T>();
        bool pageExistsAtRoot = shellCurrentRoot.Route.IndexOf(pageName) > -1;
        string route = string.Empty;
        if (!pageExistsAtRoot)
        {
            T pageInstance = Shell.Current.Navigation.Find<T>();
            if (pageInstance == null)
            {
                throw new ApplicationException("No se encontro la pagina solicitada en la navegacion.");
            }

            // Pops the target as well and then pushes it again, so parametros reach a new
            // instance. Count 4 with target at index 1 gives "../../../A".
            int index = Shell.Current.Navigation.NavigationStack.ToList().IndexOf(pageInstance);

            while (index < Shell.Current.Navigation.NavigationStack.Count)
            {
                index++;
                route = $"{route}../".Trim();
            }

            route += pageName;
        }
        else
        {
            route = $"///{pageName}";
        }

        return Shell.Current.GoToAsync(route, true, parametros);
    }

    /// <summary>
    /// Metodo que armas la lista de parámetros.
    /// </summary>
    /// <param name="parametros"></param>
    /// <returns></returns>
    public static IDictionary<string, object> ArmarParametros(params object[] parametros)
    {
        IDictionary<string, object> salida = new Dictionary<string, object>();
        foreach (var parametro in parametros)
        {
            var tipo = parametro.GetType();
            // An anonymous object contributes only its first property, keyed by that property's
            // name. For example, new { Id = 5 } gives "Id" = 5.
            if (tipo.Name.IndexOf("AnonymousType", StringComparison.InvariantCultureIgnoreCase) > -1)
            {
                System.Reflection.PropertyInfo[] props = tipo.GetProperties();
                salida.Add(props[0].Name, props[0].GetValue(parametro));
            }
            else
            {
                // Removes every "Dto" in the type name, not just a suffix. A repeated key makes
                // Add throw ArgumentException.
                salida.Add(parametro.GetType().Name.Replace("Dto", string.Empty), parametro);
            }
        }

        return salida;
    }
    #endregion

    #region private

    private static T Find<T>(this INavigation @this) where T : Page
    {
        return @this.NavigationStack.Where(page => page is T).SingleOrDefault() as T;
    }

    /// <summary>
    /// Requires MainPage to be an AppShell. The returned task is already complete; the work is
    /// synchronous.
    /// </summary>
    private static Task CambiarShellContent(ShellTemplate template, bool limpiarNavegacion = true)
    {
        (Application.Current.MainPage as AppShell).IrATemplate(template);

        if (limpiarNavegacion)
        {
            LimpiarNavegacion();
        }

        return Task.FromResult(true);
    }

    public static void LimpiarNavegacion()
    {
        // Limpiamos navegacion.
        var pages = Shell.Current.Navigation.NavigationStack.ToArray();
        // Removes pages from the top down and stops at index 1, so the root page always stays.
        for (var i = pages.Length - 1; i > 0; --i)
        {
            Shell.Current.Navigation.RemovePage(pages[i]);
        }
    }

    private static string GetPageName<T>() where T : Page
    {
        return typeof(T).Name;
    }

    public static Page LastPage { get; private set; }
    private static Page currentPage
    {
        get { return Shell.Current.CurrentPage; }
    }
    private static ShellItem shellCurrentRoot => Shell.Current.CurrentItem;
    #endregion
}
