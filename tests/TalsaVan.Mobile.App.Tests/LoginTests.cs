/*
 * Each test reaches the password page, or another outcome, through IngresarDocumento. It then
 * checks both sides: the phone through Vm, En and Dispositivo (its alerts and the HayRed flag),
 * and the server's records through Estado (users, devices, mailbox, tokens). Refused or failed
 * logins must leave App.Sesion.TokenUR empty. A completed login must survive IniciarTelefono.
 * AssertPerfil is the shared check on the profile page.
 */
using TalsaVan.Mobile.App.ViewModels;
using TalsaVan.Mobile.App.ViewModels.Cuenta;
using TalsaVan.Mobile.App.ViewModels.Perfil;
using TalsaVan.Mobile.App.Views;
using TalsaVan.Mobile.App.Views.Cuenta;
using TalsaVan.Mobile.App.Views.Perfil;
using Telefono;

namespace TalsaVan.Mobile.App.Tests;

// Login against the server stand-in: one or two accounts, the password's errors, the pages the answer routes to
// (sign-up, device limit, support, outdated version), an e-mail the service does not allow, and no network.
public class LoginTests : PruebaApp
{
    /// <summary>
    /// This text is compared whole, line break included, with the alert raised at both the document
    /// step and the password step.
    /// </summary>
    private const string SinConexion = "Hubo un problema con la conexión.\nPor favor, intentá nuevamente más tarde.";

    [Fact]
    public void UnaCuentaEntraAlPerfilYLaSesionQueda()
    {
        IngresarDocumento("23456789");
        // The password page shows the address masked: its first two characters, five asterisks,
        // then the domain.
        Assert.Equal("ma*****@correo.example", Vm<LoginClaveViewModel>().DatosUsuario.EmailOfuscado);

        var clave = Vm<LoginClaveViewModel>();
        Escribir(() => clave.Clave = "Gomez2024");
        Tocar(clave.IniciarSesionCommand);
        AssertPerfil("MG", "Martín Alejandro Gómez", "23.456.789");
        Assert.Empty(Dispositivo.Alertas);

        // Restarting the phone shows the session was kept, because the profile opens again with
        // the same data and no new login.
        IniciarTelefono();
        AssertPerfil("MG", "Martín Alejandro Gómez", "23.456.789");
    }

    [Fact]
    public void DosCuentasSeEligeUnaYPideSuClave()
    {
        IngresarDocumento("27654321");
        var vm = Vm<LoginAmbiguoViewModel>();
        // Both accounts under one document are listed, one formatted as a dotted DNI and one as a
        // dashed CUIT.
        Assert.Equal(["27.654.321", "27-27654321-6"], vm.Usuarios.Select(u => u.DocumentoFormateado));

        // Choosing the second item, the CUIT, is what carries its 11-digit document into the
        // password page checked below.
        Tocar(vm.SeleccionarUsuarioCommand, vm.Usuarios[1]);
        Tocar(vm.LoginCommand);

        En<LoginClavePage>();
        var clave = Vm<LoginClaveViewModel>();
        Assert.Equal(("27276543216", "es*****@correo.example"), (clave.DatosUsuario.Documento, clave.DatosUsuario.EmailOfuscado));
        Escribir(() => clave.Clave = "Estudio2024");
        Tocar(clave.IniciarSesionCommand);
        Assert.Equal("27-27654321-6", Vm<PerfilViewModel>().Documento);
    }

    [Fact]
    public void ClaveIncorrectaOVaciaMuestraDatosIncorrectos()
    {
        IngresarDocumento("23456789");
        var vm = Vm<LoginClaveViewModel>();

        // Blank: the alert comes without a call (with no network a call would show the connection alert).
        Dispositivo.HayRed = false;
        Tocar(vm.IniciarSesionCommand);
        Assert.Equal(("Datos incorrectos", "La clave es incorrecta. Si aún no estás registrado, creá una cuenta."), (Alerta().Titulo, Alerta().Mensaje));
        Responder();

        // With the network back, a wrong but non-empty password does reach the service and gets
        // the same alert title.
        Dispositivo.HayRed = true;
        Escribir(() => vm.Clave = "Gomez2025");
        Tocar(vm.IniciarSesionCommand);
        Assert.Equal("Datos incorrectos", Alerta().Titulo);
        Responder();
        En<LoginClavePage>();
        // No token is stored after either failure.
        Assert.True(string.IsNullOrEmpty(App.Sesion.TokenUR));
    }

    [Fact]
    public void UnDocumentoDesconocidoEmpiezaElAlta()
    {
        IngresarDocumento("30111222");
        En<DesafioDatosPersonalesPage>();
        Assert.Equal("30111222", Vm<DesafioDatosPersonalesViewModel>().Alta.Documento);
    }

    [Fact]
    public void UnDispositivoLlenoVaAlLimiteYVuelveAlLogin()
    {
        // The device id is named so the server's device list for it can be checked once the limit
        // page is left.
        IniciarTelefono(id: "dispositivo-compartido");
        IngresarDocumento("23456789");
        En<LimiteUsuariosPage>();

        Tocar(Vm<AccesoDenegadoViewModel>().VolverCommand);
        En<LoginPage>();
        Assert.Equal("23456789", Vm<LoginViewModel>().Documento);
        // Going back keeps the typed document, and the server has not added this document to the
        // full device.
        Assert.DoesNotContain("23456789", Estado.Dispositivos["dispositivo-compartido"]);
    }

    [Fact]
    public void UnBloqueadoSinCuentasVaAAtencionAlCliente()
    {
        IngresarDocumento("22333444");
        En<AtencionAlClientePage>();
    }

    [Fact]
    public void UnaVersionViejaVaAVersionObsoleta()
    {
        // Only the version passed to IniciarTelefono changes, yet the same valid account ends on
        // the outdated-version page with no alert.
        IniciarTelefono(version: "0.9");
        IngresarDocumento("23456789");
        En<VersionObsoletaPage>();
        Assert.Empty(Dispositivo.Alertas);
    }

    [Fact]
    public void UnEmailNoPermitidoSeCambiaConElCodigoYEntra()
    {
        IngresarDocumento("26777888");
        var clave = Vm<LoginClaveViewModel>();
        Escribir(() => clave.Clave = "Molina2023");
        Tocar(clave.IniciarSesionCommand);
        En<EmailNoValidoPage>();
        // The correct password alone does not log in while the e-mail is refused, so no token is
        // stored yet.
        Assert.True(string.IsNullOrEmpty(App.Sesion.TokenUR));

        var noValido = Vm<EmailNoValidoViewModel>();
        // With this text SalirCommand leads to the edit page; after a refused new address the same
        // page shows VOLVER instead.
        Assert.Equal("EDITAR EMAIL", noValido.TextoBoton);
        Tocar(noValido.SalirCommand);
        var editar = Vm<EditarEmailNoValidoViewModel>();
        Tocar(editar.IngresarNuevoEmailCommand);
        // Tapping with an empty field is checked on the drawn screen text rather than on a
        // view-model property.
        Assert.Contains("Debe completar el campo email", Dispositivo.EnUI(() => new Pantalla().Dibujar()));
        Escribir(() => editar.Email = "patricia.molina@correo.example");
        Tocar(editar.IngresarNuevoEmailCommand);

        En<EditarEmailNoValidoTokenPage>();
        Assert.Empty(editar.MensajeError);
        var codigo = UltimoCodigo();
        var token = Vm<EditarEmailNoValidoTokenViewModel>();
        // The three-character code from the mailbox is split into one box each: first, second, and
        // the rest.
        Escribir(() => (token.CodigoPrimerDigito, token.CodigoSegundoDigito, token.CodigoTercerDigito) = (codigo[..1], codigo[1..2], codigo[2..]));
        Tocar(token.ValidarTokenCommand);

        // A valid code both stores the new address on the server record and completes the login.
        AssertPerfil("PM", "Patricia Molina", "26.777.888");
        Assert.Equal("patricia.molina@correo.example", Estado.UsuarioPorId(4).Email);
        Assert.Empty(Dispositivo.Alertas);
    }

    [Fact]
    public void UnNuevoEmailUsadoOTambienNoPermitidoSeRechaza()
    {
        IngresarDocumento("26777888");
        var clave = Vm<LoginClaveViewModel>();
        Escribir(() => clave.Clave = "Molina2023");
        Tocar(clave.IniciarSesionCommand);
        Tocar(Vm<EmailNoValidoViewModel>().SalirCommand);
        var editar = Vm<EditarEmailNoValidoViewModel>();

        Escribir(() => editar.Email = "martin.gomez@correo.example");
        Tocar(editar.IngresarNuevoEmailCommand);
        // An address that already belongs to another account is refused with an alert, and the
        // edit page stays open.
        Assert.Equal("Este email ya esta siendo usado en Mi Pelvelix", Alerta().Mensaje);
        Responder();
        En<EditarEmailNoValidoPage>();

        // The rejection page shows the address just rejected, and its button goes back.
        Escribir(() => editar.Email = "pmolina@mailtemporal.example");
        Tocar(editar.IngresarNuevoEmailCommand);
        En<EmailNoValidoPage>();
        var noValido = Vm<EmailNoValidoViewModel>();
        Assert.Equal(("pmolina@mailtemporal.example", "VOLVER"), (noValido.DatosEmailNoValido.Email, noValido.TextoBoton));
        // Neither refused address got a verification message, and the server record keeps the
        // account's original address.
        Assert.Empty(Estado.Buzon.Mensajes);
        Assert.Equal("pmolina@correo-descartable.example", Estado.UsuarioPorId(4).Email);
    }

    [Fact]
    public void SinRedMuestraLaAlertaDeConexionYNoEnvia()
    {
        IniciarTelefono(id: "telefono-sin-red");
        Tocar(Vm<MainViewModel>().ContinuarCommand);
        var login = Vm<LoginViewModel>();
        Escribir(() => login.Documento = "23456789");
        // The network is cut only after the document is typed, so the tap itself is what meets no
        // network.
        Dispositivo.HayRed = false;
        Tocar(login.LoginCommand);
        Assert.Equal(SinConexion, Alerta().Mensaje);
        Responder();
        En<LoginPage>();

        Dispositivo.HayRed = true;
        Tocar(login.LoginCommand);
        var clave = Vm<LoginClaveViewModel>();
        Escribir(() => clave.Clave = "Gomez2024");
        Dispositivo.HayRed = false;
        Tocar(clave.IniciarSesionCommand);
        Assert.Equal(SinConexion, Alerta().Mensaje);
        Responder();
        En<LoginClavePage>();
        Assert.True(string.IsNullOrEmpty(App.Sesion.TokenUR));
        // The device id was never registered on the server, since neither attempt got through.
        Assert.False(Estado.Dispositivos.ContainsKey("telefono-sin-red"));
    }

    /// <summary>From the first page, types the document on the login page and taps CONTINUAR.</summary>
    private static void IngresarDocumento(string documento)
    {
        Tocar(Vm<MainViewModel>().ContinuarCommand);
        var login = Vm<LoginViewModel>();
        Escribir(() => login.Documento = documento);
        Tocar(login.LoginCommand);
    }

    /// <summary>
    /// Checks that the profile page is showing and that its initials, full name and formatted
    /// document match.
    /// </summary>
    private static void AssertPerfil(string iniciales, string nombre, string documento)
    {
        En<PerfilPage>();
        var perfil = Vm<PerfilViewModel>();
        Assert.Equal((iniciales, nombre, documento), (perfil.Iniciales, perfil.NombreCompleto, perfil.Documento));
    }
}
