/*
 * Exercises the Notificaciones tab after a login. It covers the first page of ten items, the
 * empty-state label, further pages loaded as the list scrolls, and opening a detail. Opening a
 * detail marks the item read on the server and in the list and lowers the unread badge. Insignia
 * reads the badge from the tab bar's renderer, and Desplazar reproduces the page's scroll
 * handling, so neither needs a gesture.
 */
using Microsoft.Maui.Controls.Handlers.Compatibility;
using TalsaVan.Mobile.App.ViewModels.Informe;
using TalsaVan.Mobile.App.ViewModels.Notificaciones;
using TalsaVan.Mobile.App.Views.Informe;
using TalsaVan.Mobile.App.Views.Notificaciones;
using TalsaVan.Mobile.App.Views.Perfil;
using Telefono;

namespace TalsaVan.Mobile.App.Tests;

// The Notificaciones tab: the list, its older pages, the detail (read state and badge) and the detail's actions.
public class NotificacionesTests : PruebaApp
{
    [Fact]
    public void LaPestaniaMuestraLasNotificacionesDelUsuario()
    {
        IniciarSesion("23456789", "Gomez2024");
        // Tab index 3 is the fourth tab, Notificaciones.
        TocarTab(3);

        En<NotificacionesPage>();
        var vm = Vm<NotificacionesViewModel>();
        Assert.Equal(10, vm.Notificaciones.Count);
        var primera = vm.Notificaciones[0];
        Assert.Equal(("Tu informe se actualizó", "Hay novedades en tu informe crediticio.", "28 jun", false),
            (primera.Titulo, primera.TextoFormateado, primera.FechaFormateada, primera.Leida));
        // Items keep their read state from the server: the fourth is already read and the first is
        // not.
        Assert.True(vm.Notificaciones[3].Leida);
        Assert.False(vm.SinNotificaciones);
        Assert.Empty(Dispositivo.Alertas);
    }

    [Fact]
    public void UnUsuarioSinNotificacionesVeElAvisoVacio()
    {
        IniciarSesion("35111222", "Romero2024");
        TocarTab(3);

        // The empty-state label must be the only Label directly in the page's root Grid, or Single
        // throws.
        var aviso = Dispositivo.EnUI(() => ((Grid)En<NotificacionesPage>().Content).Children.OfType<Label>().Single());
        Assert.Empty(Vm<NotificacionesViewModel>().Notificaciones);
        Assert.Equal(("No tenés notificaciones.", true), Dispositivo.EnUI(() => (aviso.Text, aviso.IsVisible)));
        Assert.Empty(Dispositivo.Alertas);
    }

    [Fact]
    public void AlLlegarAlFinalTraeLaPaginaSiguienteHastaQueNoHayMas()
    {
        IniciarSesion("23456789", "Gomez2024");
        TocarTab(3);
        var vm = Vm<NotificacionesViewModel>();

        // Showing up to index 5 of 10 loads nothing. Reaching index 9, the last, fetches one more
        // page of three, giving 13 items with id 112 at index 12.
        Desplazar(vm, 5);
        Assert.Equal(10, vm.Notificaciones.Count);
        Desplazar(vm, 9);
        Assert.Equal(13, vm.Notificaciones.Count);
        Assert.Equal(112, vm.Notificaciones[12].Id);
        // Index 12 is the last again, so another fetch runs. The list then holds exactly the
        // user's notifications, compared by sorted id so that order does not matter.
        Desplazar(vm, 12);
        Assert.Equal(Estado.UsuarioPorId(1).Notificaciones.Select(n => n.Id).Order(), vm.Notificaciones.Select(n => n.Id).Order());
        Assert.Empty(Dispositivo.Alertas);
    }

    [Fact]
    public void AbrirUnaNoLeidaLaMuestraLaMarcaLeidaYBajaLaInsignia()
    {
        IniciarSesion("23456789", "Gomez2024");
        // Right after login the badge is visible with three unread.
        Assert.Equal((true, 3), (Insignia.IsVisible, Insignia.Number));
        TocarTab(3);
        var lista = Vm<NotificacionesViewModel>();

        Tocar(lista.VerDetalleCommand, lista.Notificaciones[0]);

        En<NotificacionDetallePage>();
        var html = Vm<NotificacionDetalleViewModel>().ContenidoHtml.Html;
        Assert.Contains("Se registró un cambio en la información de tu informe crediticio.", html);
        // The detail HTML carries the body, the date with its time and a white background, and
        // contains no "@@" sequence.
        Assert.Contains("<p>28 jun 10:00</p>", html);
        Assert.Contains("background-color: White;", html);
        Assert.DoesNotContain("@@", html);
        Assert.True(Estado.UsuarioPorId(1).Notificaciones.Single(n => n.Id == 100).Leida);
        Assert.True(lista.Notificaciones[0].Leida);
        // Opening one unread item lowers both the badge and the session's count from 3 to 2.
        Assert.Equal((true, 2), (Insignia.IsVisible, Insignia.Number));
        Assert.Equal(2, Dispositivo.EnUI(() => App.Sesion.CantidadDeNotificaciones));

        // An item already read leaves the badge as it is.
        Volver();
        Tocar(lista.VerDetalleCommand, lista.Notificaciones[3]);
        En<NotificacionDetallePage>();
        Assert.Equal(2, Insignia.Number);
    }

    [Fact]
    public void LasAccionesAbrenElInformeDeNuevoYElCambioDeClave()
    {
        IniciarSesion("23456789", "Gomez2024");
        TocarTab(1);
        Assert.DoesNotContain("Otra Empresa S.A.", Vm<InformeViewModel>().ContenidoHtml.Html);
        // The employer changes on the server after the report was first shown, so finding it later
        // proves VerInformeCommand reloads the report.
        Estado.PersonaDe(Estado.UsuarioPorId(1)).Empleador = "Otra Empresa S.A.";
        TocarTab(3);
        var lista = Vm<NotificacionesViewModel>();

        Tocar(lista.VerDetalleCommand, lista.Notificaciones[0]);
        Tocar(Vm<NotificacionDetalleViewModel>().VerInformeCommand);

        En<InformePage>();
        Assert.Contains("Otra Empresa S.A.", Vm<InformeViewModel>().ContenidoHtml.Html);

        TocarTab(3);
        Volver();
        Tocar(lista.VerDetalleCommand, lista.Notificaciones[2]);
        Tocar(Vm<NotificacionDetalleViewModel>().CambiarClaveCommand);

        En<CambiarClavePage>();
        Assert.Empty(Dispositivo.Alertas);
    }

    /// <summary>The unread badge on the Notificaciones tab (the tab bar's fourth item).</summary>
    static (bool IsVisible, int Number) Insignia => Dispositivo.EnUI(() =>
    {
        // GetBadge takes the same zero-based index as TocarTab. The cast works only while the
        // Shell's handler is the compatibility ShellRenderer.
        var badge = ((ShellRenderer)Shell.Current.Handler).BottomView.GetBadge(3);
        return (badge.IsVisible, badge.Number);
    });

    /// <summary>What the page's Scrolled handler does when the list shows up to ultimoVisible.</summary>
    static void Desplazar(NotificacionesViewModel vm, int ultimoVisible)
    {
        // A busy view model is skipped, as in the handler, so a running fetch is not started
        // twice. Calma follows so that callers count items after the fetch.
        Dispositivo.EnUI(() => vm.IsBusy ? Task.CompletedTask : vm.TraerMasNotificaciones(ultimoVisible));
        Calma();
    }
}
