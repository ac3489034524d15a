using System.Reflection;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Models.Notificaciones;
using TalsaVan.Mobile.App.Services.Pelvelix.Notificaciones;
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;

namespace TalsaVan.Mobile.App.ViewModels.Notificaciones;

[QueryProperty(nameof(Notificacion), nameof(Notificacion))]
public partial class NotificacionDetalleViewModel : BaseViewModel
{
    private readonly NotificacionService notificacionService;

    [ObservableProperty]
    private Notificacion notificacion;

    [ObservableProperty]
    private HtmlWebViewSource contenidoHtml;

    [ObservableProperty]
    private bool esActualizacion;

    [ObservableProperty]
    private bool esSolicitud;
    
    public NotificacionDetalleViewModel(NotificacionService notificacionService)
    {
        this.notificacionService = notificacionService;
        Title = "Notificaciones";
        ContenidoHtml = new HtmlWebViewSource();
        EsActualizacion = false;
        EsSolicitud = false;
    }
    
    [RelayCommand]
    private async Task VerInforme()
    {
        // Clears the session's report before navigating to the report page.
        App.Sesion.Informe = null;
        await Navegacion.IrAInforme();
    }

    [RelayCommand]
    private async Task CambiarClave()
    {
        await Navegacion.CambiarClavePorNotificacion();
    }

    private void CargarNotificacion(Notificacion notificacion)
    {
        try
        {
            var assembly = typeof(NotificacionDetalleViewModel).GetTypeInfo().Assembly;
            var template = ObtenerTemplate(notificacion.Tipo);

            var text = string.Empty;
            using var stream = assembly.GetManifestResourceStream(template);
            using var reader = new StreamReader(stream);

            text = reader.ReadToEnd();
        
            // Items from today read "hoy, 14:05"; older ones use day, abbreviated month and time
            // in es-ES, such as "3" plus the month abbreviation plus "14:05".
            var fecha = notificacion.FechaAlta.Date == DateTime.Today
                ? $"hoy, {notificacion.FechaAlta.ToString("HH:mm", new System.Globalization.CultureInfo("es-ES"))}"
                : notificacion.FechaAlta.ToString("d MMM HH:mm", new System.Globalization.CultureInfo("es-ES"));

            // The template's background placeholder follows the platform theme at load time and
            // does not change if the theme switches while the page is open.
            var backgroundColor = Application.Current.PlatformAppTheme == AppTheme.Light ? "White" : "LightGray";

            // The tokens must match the embedded template text exactly. Note that the background
            // token uses two @ signs, not three.
            ContenidoHtml.Html = text
                .Replace("@@@Cuerpo@@@", notificacion.Cuerpo)
                .Replace("@@@Fecha@@@", fecha)
                .Replace("@@backgroundcolor@@", backgroundColor);
            
            // These flags are only ever set to true and never reset on this instance. Informativa
            // leaves both false.
            if (notificacion.Tipo == TipoNotificacion.Actualizacion)
            {
                EsActualizacion = true;
            } 
            else if(notificacion.Tipo == TipoNotificacion.Solicitud)
            {
                EsSolicitud = true;

            }
        }
        catch (Exception)
        {
            
        }
    }

    /// <summary>
    /// The names must match the embedded resource names. An unlisted type yields an empty name, so
    /// no resource stream is found.
    /// </summary>
    private static string ObtenerTemplate (TipoNotificacion tipoNotificacion) => tipoNotificacion switch
    {
        TipoNotificacion.Informativa   => "App.Views.Notificaciones.TemplateDetalleInformativo.txt",
        TipoNotificacion.Actualizacion => "App.Views.Notificaciones.TemplateDetalleActualizacion.txt",
        TipoNotificacion.Solicitud     => "App.Views.Notificaciones.TemplateDetalleSolicitud.txt",
        _ => string.Empty
    };
    /// <summary>
    /// Runs when Shell sets the Notificacion query parameter. An unread item is marked read
    /// locally, on the server and in the badge before the page content is built, so the detail is
    /// still shown if any of that throws.
    /// </summary>
    partial void OnNotificacionChanged(Notificacion value)
    {
        try
        {
            if (!value.Leida)
            {
                //  Marcamos como leida en la app.
                value.Leida = true;

                //  Marcamos como leida en nuestros servidores.
                var pedido = new PedidoNotificacionesLeidaDto { Id = value.Id };
                // The request is started without awaiting it, so this handler does not wait for
                // the server before the detail is rendered.
                notificacionService.MarcarNotificacionesLeida(pedido).ConfigureAwait(false).GetAwaiter();
            
                //  Bajamos la cantidad de pendientes de leer las notificaciones
                App.Sesion.CantidadDeNotificaciones--;
                BadgeManager.DecreaseValue(ShellTemplate.Notificaciones);
            }
        }
        catch (Exception)
        {
        }
        //  Mostramos el detalle de la notificacion
        CargarNotificacion(value);
    }
}
