/*
 * Drives the app's first screens. The first page's continue button stays off until the terms flag
 * is set, and then it leads to the login page. The login page rejects three malformed documents
 * with its own messages and raises no alert. A session written before IniciarTelefono makes
 * startup open the profile.
 */
using TalsaVan.Mobile.App.ViewModels;
using TalsaVan.Mobile.App.ViewModels.Cuenta;
using TalsaVan.Mobile.App.Views;
using TalsaVan.Mobile.App.Views.Cuenta;
using TalsaVan.Mobile.App.Views.Perfil;
using Telefono;

namespace TalsaVan.Mobile.App.Tests;

// The start on the phone: the terms, the login page's own checks, and a saved session.
public class InicioTests : PruebaApp
{
    [Fact]
    public void PrimerInicioPideLosTerminosAntesDelLogin()
    {
        var comenzar = En<MainPage>().FindByName<Button>("btnContinuar");
        var vm = Vm<MainViewModel>();
        Assert.False(Dispositivo.EnUI(() => comenzar.IsEnabled));

        Escribir(() => vm.TerminosAceptados = true);
        // Calma runs before the button is read because its state and opacity follow
        // TerminosAceptados, which was set just above.
        Calma();
        Assert.True(Dispositivo.EnUI(() => comenzar.IsEnabled && comenzar.Opacity == 1));

        Tocar(vm.ContinuarCommand);
        En<LoginPage>();
    }

    [Fact]
    public void ElLoginRevisaElDocumentoSinLlamarAlServicio()
    {
        Tocar(Vm<MainViewModel>().ContinuarCommand);
        var vm = Vm<LoginViewModel>();
        (string Documento, string Mensaje)[] casos =
        [
            ("", "Completá tu número de documento."),
            ("12ab5678", "El documento sólo acepta números."),
            ("123456789", "Asegurate de ingresar entre 6 y 8 dígitos para el DNI u 11 dígitos para el CUIT/CUIL."),
        ];
        foreach (var (documento, mensaje) in casos)
        {
            Escribir(() => vm.Documento = documento);
            Tocar(vm.LoginCommand);
            Assert.Equal(mensaje, vm.MensajeError);
            En<LoginPage>();
        }
        // An empty alert list shows that none of the three rejections reached a step that raises
        // an alert.
        Assert.Empty(Dispositivo.Alertas);
    }

    [Fact]
    public void UnaSesionGuardadaAbreElPerfil()
    {
        // The document and a token issued for user 1 are written before IniciarTelefono, so
        // startup finds them and skips the first page.
        Dispositivo.EnUI(() =>
        {
            App.Sesion.Documento = "23456789";
            App.Sesion.TokenUR = Estado.EmitirToken(Estado.UsuarioPorId(1));
        });
        IniciarTelefono();
        En<PerfilPage>();
        Assert.Empty(Dispositivo.Alertas);
    }
}
