using Microsoft.Maui.Controls.Handlers.Compatibility;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Models.Cuenta;
using TalsaVan.Mobile.App.ViewModels;
using TalsaVan.Mobile.App.ViewModels.Cuenta;
using TalsaVan.Mobile.App.ViewModels.Menu;
using TalsaVan.Mobile.App.Views;
using TalsaVan.Mobile.App.Views.Cuenta;
using TalsaVan.Mobile.App.Views.Informe;
using TalsaVan.Mobile.App.Views.Perfil;
using Telefono;
using ZXing.Net.Maui.Controls;

namespace TalsaVan.Mobile.App.Tests;

// Sign-up ("Nuevo Usuario") of a document with no account: personal data, e-mail and its code, mobile number and its
// code, then the DNI procedure number, the DNI barcode or the questionnaire, and the password or the report.
public class AltaTests : PruebaApp
{
    [Fact]
    public void UnaPersonaNuevaSeDaDeAltaConElNroDeTramiteYEntraConSuClave()
    {
        // The first attempt uses a surname that does not match the document. The alert has to be
        // answered before anything else is tapped.
        var datos = NuevoUsuario("30111222");
        Escribir(() => (datos.Alta.Nombre, datos.Alta.Apellido) = ("Sofia", "Perez"));
        Tocar(datos.ValidarDatosPersonalesCommand);
        Assert.Equal("No se pudo identificar la identidad. Por favor, verificá los datos.", Alerta().Mensaje);
        Responder();

        // Identificarse starts from Vm<DesafioDatosPersonalesViewModel>, so this relies on the
        // failed check leaving the app on the personal-data page.
        Identificarse("Sofia", "Benitez", "sofia.benitez@correo.example");
        Celular("11", "61234567");
        Tocar(Vm<AltaProgresoViewModel>().RealizarDesafioDniCommand);
        var dni = Vm<DesafioNroTramiteDniViewModel>();
        Escribir(() => dni.Alta.NroTramiteDni = "00612345678");
        Tocar(dni.IngresarNroTramiteCommand);

        var progreso = Vm<AltaProgresoViewModel>();
        // A person with no prior account gets "CREAR CLAVE". An existing client gets "VER MI
        // INFORME" instead, as UnClienteExistente shows.
        Assert.Equal(("CREAR CLAVE", EstadoAlta.Finalizado), (progreso.TextoBotonFinal, progreso.Alta.Estado));
        Tocar(progreso.FinalizarAltaCommand);
        var clave = Vm<GeneracionClaveViewModel>();
        // "Sofia25" has 7 characters, one short of the 8 to 12 that the message asks for, so no
        // account is created yet.
        Escribir(() => (clave.Clave, clave.ClaveRepetida) = ("Sofia25", "Sofia25"));
        Tocar(clave.CrearClaveCommand);
        Assert.Equal("Debe ser alfanumérica de 8 a 12 dígitos", clave.ClaveMensajeError);
        Escribir(() => (clave.Clave, clave.ClaveRepetida) = ("Sofia2025", "Sofia2025"));
        Tocar(clave.CrearClaveCommand);

        // After the key is created the app opens a session and lands on the report. The session's
        // name is "Sofía Belén", taken from the server's person record, not the "Sofia" typed in
        // the form.
        En<InformePage>();
        var usuario = Estado.CuentaPorDocumento("30111222");
        Assert.Equal(("Sofia2025", "sofia.benitez@correo.example", "11", "61234567", true),
            (usuario.Clave, usuario.Email, usuario.CodArea, usuario.Numero, usuario.CelularValidado));
        Assert.Equal(("30111222", "Sofía Belén"), Dispositivo.EnUI(() => (App.Sesion.Documento, App.Sesion.Nombre)));

        // Tab 4 is the menu. Closing the session asks for confirmation, and the same document and
        // the new key then reach the profile.
        TocarTab(4);
        var menu = Vm<MenuViewModel>();
        Tocar(menu.MenuSeleccionadoCommand, menu.Items.Single(i => i.Opcion == OpcionMenu.CerrarSesion));
        Responder(true);
        var login = Vm<LoginViewModel>();
        Escribir(() => login.Documento = "30111222");
        Tocar(login.LoginCommand);
        var loginClave = Vm<LoginClaveViewModel>();
        Escribir(() => loginClave.Clave = "Sofia2025");
        Tocar(loginClave.IniciarSesionCommand);
        En<PerfilPage>();
        // No alert may be left pending at the end of the whole flow.
        Assert.Empty(Dispositivo.Alertas);
    }

    [Fact]
    public void ElCuestionarioMalRespondidoSeRepiteYBienRespondidoValidaLaIdentidad()
    {
        HastaElProgreso("31222333", "Diego", "Paz", "diego.paz@correo.example", "11", "62345678");
        Tocar(Vm<AltaProgresoViewModel>().RealizarDesafioCuestionarioCommand);

        ResponderCuestionario(bien: false);
        En<IdentidadNoValidaPage>();
        var noValida = Vm<IdentidadNoValidaViewModel>();
        Assert.True(noValida.IdentidadNoValidada);
        Tocar(noValida.VolverAtrasCommand);

        ResponderCuestionario(bien: true);
        var progreso = Vm<AltaProgresoViewModel>();
        Assert.Equal(("CREAR CLAVE", EstadoAlta.Finalizado), (progreso.TextoBotonFinal, progreso.Alta.Estado));
        var identificacion = Estado.Identificaciones[progreso.Alta.IdIdentificacion];
        // The failed first attempt and the passed second attempt both count, so the server records
        // two tries and a pass.
        Assert.Equal((2, true), (identificacion.CuestionarioIntentos, identificacion.CuestionarioAprobado));
    }

    [Fact]
    public void SinDniNiCuestionarioQueRepetirVaAAtencionAlCliente()
    {
        // Héctor has an old DNI booklet: no procedure number and no barcode.
        HastaElProgreso("14555666", "Hector", "Ramirez", "hector.r@correo.example", "11", "63456789");
        var progreso = Vm<AltaProgresoViewModel>();
        // This document has no DNI option on the progress page, so only the questionnaire is
        // offered.
        Assert.False(progreso.Alta.PuedeRealizarDni);
        Tocar(progreso.RealizarDesafioCuestionarioCommand);

        ResponderCuestionario(bien: false);
        Tocar(Vm<IdentidadNoValidaViewModel>().VolverAtrasCommand);
        // A second failed questionnaire does not show the retry page again. It ends at customer
        // service, and the server blocks the document.
        ResponderCuestionario(bien: false);

        En<AtencionAlClientePage>();
        Assert.Contains("14555666", Estado.Bloqueados);
    }

    [Fact]
    public void ElCodigoDeBarrasDelDniValidaLaIdentidad()
    {
        HastaElProgreso("32333444", "Valentina", "Ruiz", "valentina.ruiz@correo.example", "11", "64567890");
        Tocar(Vm<AltaProgresoViewModel>().RealizarDesafioDniCommand);
        Tocar(Vm<DesafioNroTramiteDniViewModel>().RealizarEscaneoCommand);

        var camara = En<DesafioEscaneoDniPage>().FindByName<CameraBarcodeReaderView>("scanView");
        // The frame is fed on the UI thread, as the view's BarcodesDetected handler would run
        // there. The PGM file is copied beside the test binaries under Datos. Calma then waits for
        // the work the detection starts.
        Dispositivo.EnUI(() => camara.RecibirCuadro(Path.Combine(AppContext.BaseDirectory, "Datos", "dni-32333444.pgm")));
        Calma();

        var progreso = Vm<AltaProgresoViewModel>();
        Assert.Equal(EstadoAlta.Finalizado, progreso.Alta.Estado);
        var identificacion = Estado.Identificaciones[progreso.Alta.IdIdentificacion];
        // Only the scan is recorded as used: the DNI is validated without the procedure number.
        Assert.Equal((true, true, false), (identificacion.DniValidado, identificacion.EscaneoUsado, identificacion.NroTramiteUsado));
    }

    [Fact]
    public void TresCodigosSmsErroneosPasanAlNroDeTramite()
    {
        NuevoUsuario("30111222");
        Identificarse("Sofia", "Benitez", "sofia.benitez@correo.example");
        var celular = Vm<DesafioCelularViewModel>();
        Escribir(() => (celular.Alta.CelularArea, celular.Alta.CelularNumero) = ("11", "61234567"));
        Tocar(celular.IngresarNumeroCelularCommand);

        // The real code is read first so the wrong one is certain to differ: a real "999" gives
        // "998", and anything else gives "999".
        var erroneo = UltimoCodigo() == "999" ? "998" : "999";
        for (var intento = 1; intento <= 3; intento++)
        {
            IngresarCodigoSms(erroneo);
            // The first two wrong codes each raise an alert that must be answered. The third moves
            // on without one, so the loop answers only when intento is below 3.
            if (intento < 3)
            {
                Assert.Equal("El código de verificación es incorrecto.\nPor favor, intentá nuevamente.", Alerta().Mensaje);
                Responder();
            }
        }

        var dni = Vm<DesafioNroTramiteDniViewModel>();
        Assert.True(dni.CelularNoValidado);
        // After three failures the mobile number stays unvalidated, and the DNI step is shown as
        // step 2.
        Assert.Equal("Paso 2: NRO. DE TRÁMITE DNI", dni.TituloDesafio);
        Assert.False(Estado.Identificaciones[dni.Alta.IdIdentificacion].CelularValidado);
    }

    [Fact]
    public void UnClienteExistenteTerminaEnSuInformeConSuClaveDeCliente()
    {
        // An existing client goes through the same steps but keeps the key already stored on the
        // server ("Sosa2020"). No key page is shown.
        HastaElProgreso("28444555", "Jorge", "Sosa", "jorge.sosa@correo.example", "299", "4123456");
        Tocar(Vm<AltaProgresoViewModel>().RealizarDesafioDniCommand);
        var dni = Vm<DesafioNroTramiteDniViewModel>();
        Escribir(() => dni.Alta.NroTramiteDni = "00645678901");
        Tocar(dni.IngresarNroTramiteCommand);

        var progreso = Vm<AltaProgresoViewModel>();
        Assert.Equal("VER MI INFORME", progreso.TextoBotonFinal);
        Tocar(progreso.FinalizarAltaCommand);

        En<InformePage>();
        Assert.Equal("Sosa2020", Estado.CuentaPorDocumento("28444555").Clave);
        Assert.Equal("28444555", Dispositivo.EnUI(() => App.Sesion.Documento));
    }

    [Fact]
    public void UnEmailCorporativoPideConfirmarLaCuentaDeLaEmpresa()
    {
        NuevoUsuario("37888999");
        Identificarse("Micaela", "Torres", "micaela@andesferreteria.example");

        En<DesafioEmailCorporativoPage>();
        var corporativo = Vm<AltaViewModel>();
        // A corporate e-mail leads to a page showing the company name the server returns for that
        // domain. Continuing returns to the mobile step.
        Assert.Equal("Ferretería Los Andes S.R.L.", corporativo.Alta.RazonSocialUR);
        Tocar(corporativo.ContinuarAltaCommand);
        En<DesafioCelularPage>();
    }

    [Fact]
    public void UnEmailNoPermitidoMuestraEmailNoValidoYVuelve()
    {
        var datos = NuevoUsuario("36777888");
        Escribir(() => (datos.Alta.Nombre, datos.Alta.Apellido) = ("Tomas", "Aguirre"));
        Tocar(datos.ValidarDatosPersonalesCommand);
        Tocar(Vm<AltaViewModel>().ContinuarAltaCommand);
        var email = Vm<DesafioEmailViewModel>();
        Escribir(() => email.Alta.Email = "tomas@mailtemporal.example");
        Tocar(email.IngresarEmailCommand);

        En<EmailNoValidoPage>();
        var noValido = Vm<EmailNoValidoViewModel>();
        Assert.Equal("VOLVER", noValido.TextoBoton);
        Tocar(noValido.SalirCommand);
        En<DesafioEmailPage>();
        // The e-mail is refused before any code is sent, so the outbox stays empty.
        Assert.Empty(Estado.Buzon.Mensajes);
    }

    /// <summary>From the first page to the personal-data page, with the document typed at login.</summary>
    static DesafioDatosPersonalesViewModel NuevoUsuario(string documento)
    {
        Tocar(Vm<MainViewModel>().ContinuarCommand);
        var login = Vm<LoginViewModel>();
        Escribir(() => login.Documento = documento);
        Tocar(login.LoginCommand);
        En<DesafioDatosPersonalesPage>();
        return Vm<DesafioDatosPersonalesViewModel>();
    }

    /// <summary>Personal data, the explanation, the e-mail and the code from the outbox.</summary>
    void Identificarse(string nombre, string apellido, string email)
    {
        var datos = Vm<DesafioDatosPersonalesViewModel>();
        Escribir(() => (datos.Alta.Nombre, datos.Alta.Apellido) = (nombre, apellido));
        Tocar(datos.ValidarDatosPersonalesCommand);
        Tocar(Vm<AltaViewModel>().ContinuarAltaCommand);
        var pedido = Vm<DesafioEmailViewModel>();
        Escribir(() => pedido.Alta.Email = email);
        Tocar(pedido.IngresarEmailCommand);
        var token = Vm<DesafioEmailTokenViewModel>();
        var codigo = UltimoCodigo();
        // The three digit boxes take one character each; for example "482" becomes "4", "8", "2".
        // codigo[2..] takes the rest, so this assumes three-character codes.
        Escribir(() => (token.CodigoPrimerDigito, token.CodigoSegundoDigito, token.CodigoTercerDigito) = (codigo[..1], codigo[1..2], codigo[2..]));
        Tocar(token.ValidarCodigoCommand);
    }

    /// <summary>The mobile number and the SMS code from the outbox: the progress page.</summary>
    void Celular(string area, string numero)
    {
        var celular = Vm<DesafioCelularViewModel>();
        Escribir(() => (celular.Alta.CelularArea, celular.Alta.CelularNumero) = (area, numero));
        Tocar(celular.IngresarNumeroCelularCommand);
        IngresarCodigoSms(UltimoCodigo());
        // The SMS code that is read back is the one sent for this number, since it is the latest
        // in the outbox.
        En<AltaProgresoPage>();
    }

    void HastaElProgreso(string documento, string nombre, string apellido, string email, string area, string numero)
    {
        NuevoUsuario(documento);
        Identificarse(nombre, apellido, email);
        Celular(area, numero);
    }

    static void IngresarCodigoSms(string codigo)
    {
        var token = Vm<DesafioCelularTokenViewModel>();
        Escribir(() => (token.CodigoPrimerDigito, token.CodigoSegundoDigito, token.CodigoTercerDigito) = (codigo[..1], codigo[1..2], codigo[2..]));
        Tocar(token.ValidarCodigoCommand);
    }

    /// <summary>Answers every question of the questionnaire on the glass, all right (the server's IdCorrecta) or all wrong.</summary>
    void ResponderCuestionario(bool bien)
    {
        En<DesafioCuestionarioPage>();
        // The loop runs once per question the server generated. Each pass reads the current
        // question on the UI thread, because answering advances it.
        var vm = Vm<DesafioCuestionarioViewModel>();
        var preguntas = Estado.Identificaciones[vm.Alta.IdIdentificacion].Preguntas;
        for (var i = 0; i < preguntas.Count; i++)
        {
            var actual = Dispositivo.EnUI(() => vm.PreguntaActual);
            var correcta = preguntas.Single(p => p.Numero == actual.Numero).IdCorrecta;
            // The first option whose correctness equals bien is picked, so bien=false picks the
            // first wrong option. First throws if a question has no such option.
            Tocar(vm.SeleccionarRespuestaCommand, actual.Opciones.First(o => (o.IdOpcion == correcta) == bien));
            Tocar(vm.ResponderCuestionarioCommand);
        }
    }
}
