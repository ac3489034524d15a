/*
 * Builds the MAUI application object at startup. CreateMauiApp chains the Community Toolkit, two
 * font aliases, the service registrations, a replacement Shell handler and the barcode reader onto
 * one builder, then builds it. ConfigureServices fills the dependency container with services,
 * view models and pages, and picks for each one either a single shared instance (AddSingleton) or
 * a new instance on every resolve (AddTransient). Every registration has to be in place before
 * Build runs, because the container is created from them at that point. Nothing here resolves a
 * type; each instance is created only when something first asks the container for it.
 */
using CommunityToolkit.Maui;
using TalsaVan.Mobile.App.Controls;
using TalsaVan.Mobile.App.Services.Dispositivo;
using TalsaVan.Mobile.App.Services.Pelvelix.Informe;
using TalsaVan.Mobile.App.Services.Pelvelix.Localizador;
using TalsaVan.Mobile.App.Services.Pelvelix.Ajustes;
using TalsaVan.Mobile.App.Services.Pelvelix.Notificaciones;
using TalsaVan.Mobile.App.Services.Pelvelix.Usuario;
using TalsaVan.Mobile.App.Services.Pelvelix.AltaDesafio;
using TalsaVan.Mobile.App.Services.Pelvelix.Documentacion;
using TalsaVan.Mobile.App.Services.Pelvelix.MiCuenta;
using TalsaVan.Mobile.App.Services.Pdf;
using TalsaVan.Mobile.App.Views;
using TalsaVan.Mobile.App.Views.Ajustes;
using TalsaVan.Mobile.App.Views.Cuenta;
using TalsaVan.Mobile.App.Views.Informe;
using TalsaVan.Mobile.App.Views.Localizador;
using TalsaVan.Mobile.App.Views.Menu;
using TalsaVan.Mobile.App.Views.Notificaciones;
using TalsaVan.Mobile.App.Views.Perfil;
using TalsaVan.Mobile.App.Views.Perfil.MiCuenta;
using TalsaVan.Mobile.App.ViewModels;
using TalsaVan.Mobile.App.ViewModels.Ajustes;
using TalsaVan.Mobile.App.ViewModels.Cuenta;
using TalsaVan.Mobile.App.ViewModels.Informe;
using TalsaVan.Mobile.App.ViewModels.Localizador;
using TalsaVan.Mobile.App.ViewModels.Menu;
using TalsaVan.Mobile.App.ViewModels.Notificaciones;
using TalsaVan.Mobile.App.ViewModels.Perfil;
using TalsaVan.Mobile.App.ViewModels.Perfil.MiCuenta;
using Microsoft.Maui.Networking;
using ZXing.Net.Maui.Controls;

namespace TalsaVan.Mobile.App
{
    /// <summary>
    /// Declared static because C# allows extension methods such as ConfigureServices only inside a
    /// non-generic static class.
    /// </summary>
    public static class MauiProgram
    {
        /// <summary>
        /// Every call starts a new builder, so each call yields a separate app with its own
        /// container and its own singletons.
        /// </summary>
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();

            // The chain runs in the order written, and each call returns the same builder.
            // ConfigureServices therefore adds its registrations here, before Build, and
            // UseBarcodeReader adds the ZXing barcode controls last.
            builder
                .UseMauiApp<App>()
                .UseMauiCommunityToolkit()
                //INICIO: FUENTES
                .ConfigureFonts(fonts =>
                {
                    // The second argument is the alias that XAML and code use as FontFamily. The
                    // first argument must match the file name of a font bundled with the app,
                    // because the alias refers to that file only by name.
                    fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                    fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
                })
                //FIN: FUENTES
                .ConfigureServices()
                // INICIO: RENDERERS
                .ConfigureMauiHandlers(h =>
                {
                    // Maps every Shell to TabbarBadgeRenderer in place of MAUI's default Shell
                    // handler, so any Shell the app shows is drawn through that type.
                    h.AddHandler<Microsoft.Maui.Controls.Shell, TabbarBadgeRenderer>();
                })
                // FIN: RENDERERS
                .UseBarcodeReader();

            // Build creates the service provider from every registration made so far.
            // Registrations that need to take effect have to come before this line.
            return builder.Build();
        }

        /// <summary>
        /// Declared private, so only this class can call it. It returns the same builder so that it
        /// fits into the fluent chain in CreateMauiApp.
        /// </summary>
        private static MauiAppBuilder ConfigureServices(this MauiAppBuilder builder)
        {
            // INICIO: SERVICIOS

            builder.Services.AddSingleton<DispositivoService>();
            builder.Services.AddSingleton<PdfService>();
            // Registers an existing object rather than a type. Every consumer of IConnectivity
            // receives Connectivity.Current itself, and the container never constructs one.
            builder.Services.AddSingleton<IConnectivity>(Connectivity.Current);
            // INICIO: SERVICIOS - PELVELIX
            builder.Services.AddSingleton<UsuarioService>();
            // As singletons, each of these services is created once, on first request. Every view
            // model or page that asks for it gets that same instance, so any state the service
            // holds is shared across all of them.
            builder.Services.AddSingleton<InformeService>();
            builder.Services.AddSingleton<LocalizadorService>();
            builder.Services.AddSingleton<NotificacionService>();
            builder.Services.AddSingleton<AltaDesafioService>();
            builder.Services.AddSingleton<AjusteService>();
            builder.Services.AddSingleton<MiCuentaService>();
            builder.Services.AddSingleton<DocumentacionService>();
            // Written with its namespace because no using directive at the top imports
            // Services.Pelvelix.Reclamos.
            builder.Services.AddSingleton<Services.Pelvelix.Reclamos.ReclamoService>();
            // FIN: SERVICIOS - PELVELIX
            // FIN: SERVICIOS

            // INICIO: VIEWMODELS
            builder.Services.AddSingleton<MainViewModel>();

            // Versión obsoleta
            builder.Services.AddTransient<VersionObsoletaViewModel>();

            // Cuenta
            builder.Services.AddSingleton<LoginViewModel>();
            // Each resolve of a transient view model produces a new instance, so values from an
            // earlier pass through a step are not carried into the next one. LoginViewModel,
            // registered above as a singleton, keeps its state for the life of the app.
            builder.Services.AddTransient<LoginClaveViewModel>();
            builder.Services.AddTransient<LoginAmbiguoViewModel>();
            builder.Services.AddTransient<AltaViewModel>();
            builder.Services.AddTransient<DesafioDatosPersonalesViewModel>();
            builder.Services.AddTransient<DesafioEmailViewModel>();
            builder.Services.AddTransient<DesafioEmailTokenViewModel>();
            builder.Services.AddTransient<DesafioCelularViewModel>();
            builder.Services.AddTransient<DesafioCelularTokenViewModel>();
            builder.Services.AddTransient<DesafioNroTramiteDniViewModel>();
            builder.Services.AddTransient<DesafioEscaneoDniViewModel>();
            builder.Services.AddTransient<DesafioCuestionarioViewModel>();
            builder.Services.AddTransient<AltaProgresoViewModel>();
            builder.Services.AddTransient<IdentidadNoValidaViewModel>();
            builder.Services.AddTransient<GeneracionClaveViewModel>();
            builder.Services.AddTransient<AccesoDenegadoViewModel>();
            builder.Services.AddTransient<AtencionAlClienteViewModel>();
            builder.Services.AddTransient<EmailNoValidoViewModel>();
            builder.Services.AddTransient<EditarEmailNoValidoViewModel>();
            builder.Services.AddTransient<EditarEmailNoValidoTokenViewModel>();
            builder.Services.AddTransient<RecuperarClaveViewModel>();
            builder.Services.AddTransient<RecuperarClaveInicioViewModel>();
            builder.Services.AddTransient<RecuperarClaveVerificarEmailViewModel>();
            builder.Services.AddTransient<RecuperarClaveCuestionarioViewModel>();
            builder.Services.AddTransient<RecuperarClaveTokenViewModel>();
            builder.Services.AddTransient<RecuperarClaveGenerarNuevaViewModel>();
            builder.Services.AddTransient<RecuperarClaveResultadoViewModel>();

            // Perfil
            builder.Services.AddSingleton<PerfilViewModel>();
            // PerfilViewModel above is shared for the life of the app, while the view models for
            // the profile's sub-screens from here on are rebuilt on every resolve.
            builder.Services.AddTransient<MiCuentaViewModel>();
            builder.Services.AddTransient<EdicionDocumentoViewModel>();
            builder.Services.AddTransient<EdicionRazonSocialViewModel>();
            builder.Services.AddTransient<EdicionEmailViewModel>();
            builder.Services.AddTransient<EdicionEmailTokenViewModel>();
            builder.Services.AddTransient<EdicionCelularViewModel>();
            builder.Services.AddTransient<EdicionCelularTokenViewModel>();
            builder.Services.AddTransient<EdicionDomicilioViewModel>();
            builder.Services.AddTransient<CambiarClaveViewModel>();
            builder.Services.AddTransient<EliminarCuentaViewModel>();
            builder.Services.AddTransient<ResultadoCuentaEliminadaViewModel>();
            builder.Services.AddTransient<InvitarAmigosViewModel>();

            // Informe
            builder.Services.AddSingleton<InformeViewModel>();
            // The main Informe view model is a singleton, while sharing a report and viewing a
            // third party's report each get a fresh view model per resolve.
            builder.Services.AddTransient<CompartirInformeViewModel>();
            builder.Services.AddTransient<InformeTerceroViewModel>();

            // Localizador
            builder.Services.AddSingleton<LocalizadorViewModel>();
            builder.Services.AddTransient<ResultadoLocalizadorViewModel>();
            builder.Services.AddTransient<DetalleResultadoViewModel>();
            builder.Services.AddTransient<BusquedaAvanzadaViewModel>();

            // Notificaciones
            builder.Services.AddSingleton<NotificacionesViewModel>();
            builder.Services.AddTransient<NotificacionDetalleViewModel>();

            // Menú
            builder.Services.AddSingleton<MenuViewModel>();

            // Ajustes
            builder.Services.AddTransient<AjustesViewModel>();

            // Reclamos
            builder.Services.AddTransient<ViewModels.Reclamos.ReclamosViewModel>();
            // Like the Reclamos service, these view models are named by namespace because no using
            // directive covers ViewModels.Reclamos.
            builder.Services.AddTransient<ViewModels.Reclamos.TipoReclamoViewModel>();
            builder.Services.AddTransient<ViewModels.Reclamos.SubirDocumentoReclamoViewModel>();
            // FIN: VIEWMODELS

            // INICIO: VIEWS
            builder.Services.AddSingleton<MainPage>();

            // Versión obsoleta
            builder.Services.AddTransient<VersionObsoletaPage>();

            // Cuenta
            builder.Services.AddSingleton<LoginPage>();
            // LoginPage above is a singleton, so the same page object is reused. The pages for the
            // later login steps are created anew on each resolve.
            builder.Services.AddTransient<LoginClavePage>();
            builder.Services.AddTransient<LoginAmbiguoPage>();
            builder.Services.AddTransient<DesafioDatosPersonalesPage>();
            builder.Services.AddTransient<DesafioEmailPage>();
            builder.Services.AddTransient<DesafioEmailTokenPage>();
            builder.Services.AddTransient<DesafioEmailCorporativoPage>();
            builder.Services.AddTransient<DesafioCelularPage>();
            builder.Services.AddTransient<DesafioCelularTokenPage>();
            builder.Services.AddTransient<DesafioNroTramiteDniPage>();
            builder.Services.AddTransient<DesafioEscaneoDniPage>();
            builder.Services.AddTransient<DesafioCuestionarioPage>();
            builder.Services.AddTransient<ExplicacionDesafiosPage>();
            builder.Services.AddTransient<AltaProgresoPage>();
            builder.Services.AddTransient<IdentidadNoValidaPage>();
            builder.Services.AddTransient<GeneracionClavePage>();
            builder.Services.AddTransient<AtencionAlClientePage>();
            builder.Services.AddTransient<LimiteUsuariosPage>();
            builder.Services.AddTransient<EmailNoValidoPage>();
            builder.Services.AddTransient<EditarEmailNoValidoPage>();
            builder.Services.AddTransient<EditarEmailNoValidoTokenPage>();
            builder.Services.AddTransient<RecuperarClaveInicioPage>();
            builder.Services.AddTransient<RecuperarClaveVerificarEmailPage>();
            builder.Services.AddTransient<RecuperarClaveCuestionarioPage>();
            builder.Services.AddTransient<RecuperarClaveCelularValidadoPage>();
            builder.Services.AddTransient<RecuperarClaveTokenPage>();
            builder.Services.AddTransient<RecuperarClaveGenerarNuevaPage>();
            builder.Services.AddTransient<RecuperarClaveResultadoPage>();

            // Perfil
            builder.Services.AddTransient<PerfilPage>();
            // The tab pages are transient: Shell drops a tab's page when the user leaves the tab
            // bar, and only a new page appears (and loads) on the next visit; the same page would
            // not. Their view models stay singletons.
            builder.Services.AddTransient<MiCuentaPage>();
            // Each profile edit page is transient, so every time one is opened it is a new page
            // object with a freshly built control tree.
            builder.Services.AddTransient<EdicionDocumentoPage>();
            builder.Services.AddTransient<EdicionRazonSocialPage>();
            builder.Services.AddTransient<EdicionEmailPage>();
            builder.Services.AddTransient<EdicionEmailTokenPage>();
            builder.Services.AddTransient<EdicionCelularPage>();
            builder.Services.AddTransient<EdicionCelularTokenPage>();
            builder.Services.AddTransient<EdicionDomicilioPage>();
            builder.Services.AddTransient<CambiarClavePage>();
            builder.Services.AddTransient<EliminarCuentaPage>();
            builder.Services.AddTransient<ResultadoCuentaEliminadaPage>();
            builder.Services.AddTransient<InvitarAmigosPage>();

            // Informe
            builder.Services.AddTransient<InformePage>();
            builder.Services.AddTransient<CompartirInformePage>();
            builder.Services.AddTransient<InformeTerceroPage>();

            // Localizador
            builder.Services.AddTransient<LocalizadorPage>();
            // The result, detail and advanced search pages get a new instance on every resolve, in
            // the same way as their view models registered above.
            builder.Services.AddTransient<ResultadoLocalizadorPage>();
            builder.Services.AddTransient<DetalleResultadoPage>();
            builder.Services.AddTransient<BusquedaAvanzadaPage>();

            // Notificaciones
            builder.Services.AddTransient<NotificacionesPage>();
            builder.Services.AddTransient<NotificacionDetallePage>();

            // Menú
            builder.Services.AddTransient<MenuPage>();

            // Ajustes
            builder.Services.AddTransient<AjustesPage>();

            // Reclamos
            builder.Services.AddTransient<Views.Reclamos.ReclamosPage>();
            // Like the other Reclamos types, these pages are named by namespace because no using
            // directive covers Views.Reclamos.
            builder.Services.AddTransient<Views.Reclamos.TipoReclamoPage>();
            builder.Services.AddTransient<Views.Reclamos.SubirDocumentoReclamoPage>();
            // FIN: VIEWS

            return builder;
        }
    }
}
