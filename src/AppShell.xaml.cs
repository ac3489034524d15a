/*
 * Sets up the app's navigation shell. On construction it loads the shell items declared in XAML,
 * registers each pushable page as a route under its own class name, and picks the starting item
 * based on whether a session is already open. Other code switches the top-level section through
 * IrATemplate and resets the tab stacks through LimpiarTabsNavegaciones. On Android only,
 * OnNavigating turns a repeat selection of the current section into a pop back to that section's
 * root page, and the isPopToRootInProgress flag stops a second pop from starting while one is
 * running.
 */
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Views;
using TalsaVan.Mobile.App.Views.Ajustes;
using TalsaVan.Mobile.App.Views.Perfil;
using TalsaVan.Mobile.App.Views.Perfil.MiCuenta;
using TalsaVan.Mobile.App.Views.Notificaciones;

namespace TalsaVan.Mobile.App;

public partial class AppShell : Shell
{
    /// <summary>
    /// This is set only while a PopToRootAsync started from OnNavigating is running, and its
    /// continuation clears it again.
    /// </summary>
    private bool isPopToRootInProgress = false; 

    public AppShell()
	{
		// This must run first because it creates the shell items named in XAML, which
		// ValidarSesion assigns to CurrentItem; before this call those fields are still null.
		InitializeComponent();
		// Routes are registered before any item is shown, so pages can push registered routes as
		// soon as they appear.
		RegistrarRutas();
		ValidarSesion();
	}

    /// <summary>
    /// Runs before every shell navigation. The base handler is called first so the default
    /// behaviour still takes place.
    /// </summary>
    protected override void OnNavigating(ShellNavigatingEventArgs args)
    {
        base.OnNavigating(args);

        //Validación para evitar bug en Android donde se navega múltiples veces a la misma ruta
        if (DeviceInfo.Current.Platform == DevicePlatform.Android)
        {
            // This matches a section-changed navigation whose target location equals the current
            // one, meaning the section already on screen was selected again. The flag check skips
            // it while an earlier pop is still pending.
            if (args.Source == ShellNavigationSource.ShellSectionChanged
            && args != null && args.Current != null && args.Target != null && args.Current.Location == args.Target.Location && !isPopToRootInProgress)
            {
                // When only the root page is in the stack there is nothing to pop, so no work is
                // started.
                if (CurrentPage.Navigation.NavigationStack.Count > 1)
                {
                    isPopToRootInProgress = true;
                    // The pop is not awaited because OnNavigating is synchronous. ContinueWith
                    // resets the flag once the task ends, whether it completed or faulted, so
                    // later repeat taps work again.
                    CurrentPage.Navigation.PopToRootAsync().ContinueWith((_) => isPopToRootInProgress = false);
                }
            }
        }
    }

    /// <summary>
    /// Switches the visible top-level shell item. Any ShellTemplate value without its own arm falls
    /// back to mainContent; for example, ShellTemplate.Informe selects userInforme.
    /// </summary>
    public void IrATemplate(ShellTemplate template)
    {
        CurrentItem = template switch
        {
            ShellTemplate.Login => loginContent,
            ShellTemplate.Perfil => userProfile,
            ShellTemplate.Informe => userInforme,
            ShellTemplate.Localizador => userLocalizador,
            ShellTemplate.Notificaciones => userNotificaciones,
            ShellTemplate.Menu => userMenu,
            _ => mainContent
        };
    }

    /// <summary>
    /// Pops each section of userTab back to its root page one at a time, awaiting each before
    /// moving to the next. The returned task therefore completes only after every section's stack
    /// is cleared.
    /// </summary>
    public async Task LimpiarTabsNavegaciones()
    {
        foreach (ShellSection section in userTab.Items)
        {
            await section.Navigation.PopToRootAsync();
        }
    }

    /// <summary>
    /// An open session starts the user on userProfile; otherwise the shell shows mainContent.
    /// </summary>
    private void ValidarSesion()
	{
        CurrentItem = App.Sesion.SesionIniciada() ? userProfile : mainContent;
	}

	/// <summary>
	/// Each route name is the page's class name taken with nameof, so callers must navigate with
	/// the same nameof string. A page left out of this list cannot be reached by route.
	/// </summary>
	private void RegistrarRutas()
	{
		//Versiones 
        Routing.RegisterRoute(nameof(VersionObsoletaPage), typeof(VersionObsoletaPage));

        //Login
        Routing.RegisterRoute(nameof(Views.Cuenta.LoginClavePage), typeof(Views.Cuenta.LoginClavePage));
		Routing.RegisterRoute(nameof(Views.Cuenta.LoginAmbiguoPage), typeof(Views.Cuenta.LoginAmbiguoPage));
        Routing.RegisterRoute(nameof(Views.Cuenta.DesafioDatosPersonalesPage), typeof(Views.Cuenta.DesafioDatosPersonalesPage));
        Routing.RegisterRoute(nameof(Views.Cuenta.DesafioEmailPage), typeof(Views.Cuenta.DesafioEmailPage));
        Routing.RegisterRoute(nameof(Views.Cuenta.DesafioEmailTokenPage), typeof(Views.Cuenta.DesafioEmailTokenPage));
        Routing.RegisterRoute(nameof(Views.Cuenta.DesafioEmailCorporativoPage), typeof(Views.Cuenta.DesafioEmailCorporativoPage));
        Routing.RegisterRoute(nameof(Views.Cuenta.DesafioCelularPage), typeof(Views.Cuenta.DesafioCelularPage));
        Routing.RegisterRoute(nameof(Views.Cuenta.DesafioCelularTokenPage), typeof(Views.Cuenta.DesafioCelularTokenPage));
        Routing.RegisterRoute(nameof(Views.Cuenta.DesafioNroTramiteDniPage), typeof(Views.Cuenta.DesafioNroTramiteDniPage));
        Routing.RegisterRoute(nameof(Views.Cuenta.DesafioEscaneoDniPage), typeof(Views.Cuenta.DesafioEscaneoDniPage));
        Routing.RegisterRoute(nameof(Views.Cuenta.DesafioCuestionarioPage), typeof(Views.Cuenta.DesafioCuestionarioPage));
        Routing.RegisterRoute(nameof(Views.Cuenta.ExplicacionDesafiosPage), typeof(Views.Cuenta.ExplicacionDesafiosPage));
        Routing.RegisterRoute(nameof(Views.Cuenta.AltaProgresoPage), typeof(Views.Cuenta.AltaProgresoPage));
        Routing.RegisterRoute(nameof(Views.Cuenta.IdentidadNoValidaPage), typeof(Views.Cuenta.IdentidadNoValidaPage));
        Routing.RegisterRoute(nameof(Views.Cuenta.GeneracionClavePage), typeof(Views.Cuenta.GeneracionClavePage));

        //Miscelaneas
        Routing.RegisterRoute(nameof(Views.AtencionAlClientePage), typeof(Views.AtencionAlClientePage));

		Routing.RegisterRoute(nameof(Views.LimiteUsuariosPage), typeof(Views.LimiteUsuariosPage));

        //Email no validado
        Routing.RegisterRoute(nameof(Views.Cuenta.EmailNoValidoPage), typeof(Views.Cuenta.EmailNoValidoPage));
        Routing.RegisterRoute(nameof(Views.Cuenta.EditarEmailNoValidoPage), typeof(Views.Cuenta.EditarEmailNoValidoPage));
        Routing.RegisterRoute(nameof(Views.Cuenta.EditarEmailNoValidoTokenPage), typeof(Views.Cuenta.EditarEmailNoValidoTokenPage));

        //Recuperar clave
        Routing.RegisterRoute(nameof(Views.Cuenta.RecuperarClaveInicioPage), typeof(Views.Cuenta.RecuperarClaveInicioPage));
        Routing.RegisterRoute(nameof(Views.Cuenta.RecuperarClaveVerificarEmailPage), typeof(Views.Cuenta.RecuperarClaveVerificarEmailPage));
        Routing.RegisterRoute(nameof(Views.Cuenta.RecuperarClaveCuestionarioPage), typeof(Views.Cuenta.RecuperarClaveCuestionarioPage));
        Routing.RegisterRoute(nameof(Views.Cuenta.RecuperarClaveCelularValidadoPage), typeof(Views.Cuenta.RecuperarClaveCelularValidadoPage));
        Routing.RegisterRoute(nameof(Views.Cuenta.RecuperarClaveTokenPage), typeof(Views.Cuenta.RecuperarClaveTokenPage));
        Routing.RegisterRoute(nameof(Views.Cuenta.RecuperarClaveGenerarNuevaPage), typeof(Views.Cuenta.RecuperarClaveGenerarNuevaPage));
        Routing.RegisterRoute(nameof(Views.Cuenta.RecuperarClaveResultadoPage), typeof(Views.Cuenta.RecuperarClaveResultadoPage));

        //Perfil
        Routing.RegisterRoute(nameof(Views.Perfil.MiCuentaPage), typeof(Views.Perfil.MiCuentaPage));
        // These page types are resolved through the file's using directives, so their route names
        // are the bare class names, the same as the namespace-qualified entries above.
        Routing.RegisterRoute(nameof(EdicionDocumentoPage), typeof(EdicionDocumentoPage));
        Routing.RegisterRoute(nameof(EdicionRazonSocialPage), typeof(EdicionRazonSocialPage));
        Routing.RegisterRoute(nameof(EdicionEmailPage), typeof(EdicionEmailPage));
        Routing.RegisterRoute(nameof(EdicionEmailTokenPage), typeof(EdicionEmailTokenPage));
        Routing.RegisterRoute(nameof(EdicionCelularPage), typeof(EdicionCelularPage));
        Routing.RegisterRoute(nameof(EdicionCelularTokenPage), typeof(EdicionCelularTokenPage));
        Routing.RegisterRoute(nameof(EdicionDomicilioPage), typeof(EdicionDomicilioPage));
        Routing.RegisterRoute(nameof(CambiarClavePage), typeof(CambiarClavePage));
        Routing.RegisterRoute(nameof(EliminarCuentaPage), typeof(EliminarCuentaPage));
        Routing.RegisterRoute(nameof(InvitarAmigosPage), typeof(InvitarAmigosPage));

        //Informe
        Routing.RegisterRoute(nameof(Views.Informe.CompartirInformePage), typeof(Views.Informe.CompartirInformePage));
        Routing.RegisterRoute(nameof(Views.Informe.InformeTerceroPage), typeof(Views.Informe.InformeTerceroPage));

        //Localizador
        Routing.RegisterRoute(nameof(Views.Localizador.ResultadoLocalizadorPage), typeof(Views.Localizador.ResultadoLocalizadorPage));
        Routing.RegisterRoute(nameof(Views.Localizador.DetalleResultadoPage), typeof(Views.Localizador.DetalleResultadoPage));
        Routing.RegisterRoute(nameof(Views.Localizador.BusquedaAvanzadaPage), typeof(Views.Localizador.BusquedaAvanzadaPage));

        //Notificaciones
        Routing.RegisterRoute(nameof(Views.Notificaciones.NotificacionDetallePage), typeof(Views.Notificaciones.NotificacionDetallePage));

        //Ajustes
        Routing.RegisterRoute(nameof(Views.Ajustes.AjustesPage), typeof(Views.Ajustes.AjustesPage));

        //Reclamos
        Routing.RegisterRoute(nameof(Views.Reclamos.ReclamosPage), typeof(Views.Reclamos.ReclamosPage));
        Routing.RegisterRoute(nameof(Views.Reclamos.TipoReclamoPage), typeof(Views.Reclamos.TipoReclamoPage));
        Routing.RegisterRoute(nameof(Views.Reclamos.SubirDocumentoReclamoPage), typeof(Views.Reclamos.SubirDocumentoReclamoPage));
    }
}
