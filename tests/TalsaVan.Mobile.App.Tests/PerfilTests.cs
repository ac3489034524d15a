/*
 * Covers the logged-in side: the Perfil tab's buttons, the share text, the Menu tab and its
 * log-out confirmation, each Mi cuenta editor, the password change, Ajustes and account deletion.
 * Each test checks the phone through view models and Dispositivo, and the server's records through
 * Estado. Several tests close the user's sessions in Estado partway through, so the next server
 * call fails and the error alert and unchanged data can be checked. AbrirDelMenu, AbrirMiCuenta
 * and IngresarCodigo are the shared steps.
 */
using Microsoft.Maui.Controls.Handlers.Compatibility;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.ViewModels;
using TalsaVan.Mobile.App.ViewModels.Ajustes;
using TalsaVan.Mobile.App.ViewModels.Cuenta;
using TalsaVan.Mobile.App.ViewModels.Informe;
using TalsaVan.Mobile.App.ViewModels.Localizador;
using TalsaVan.Mobile.App.ViewModels.Menu;
using TalsaVan.Mobile.App.ViewModels.Notificaciones;
using TalsaVan.Mobile.App.ViewModels.Perfil;
using TalsaVan.Mobile.App.ViewModels.Perfil.MiCuenta;
using TalsaVan.Mobile.App.Views.Ajustes;
using TalsaVan.Mobile.App.Views.Cuenta;
using TalsaVan.Mobile.App.Views.Informe;
using TalsaVan.Mobile.App.Views.Localizador;
using TalsaVan.Mobile.App.Views.Menu;
using TalsaVan.Mobile.App.Views.Perfil;
using TalsaVan.Mobile.App.Views.Perfil.MiCuenta;
using Telefono;

namespace TalsaVan.Mobile.App.Tests;

// The Perfil tab, sharing the app, the Menu tab and its log out, Mi cuenta and its edits, the password change, the
// settings and the account deletion.
public class PerfilTests : PruebaApp
{
    [Fact]
    public void ElPerfilMuestraAlUsuarioYSusBotonesAbrenSusPaginas()
    {
        IniciarSesion("23456789", "Gomez2024");
        var vm = Vm<PerfilViewModel>();
        Assert.Equal(("MG", "Martín Alejandro Gómez", "23.456.789"), (vm.Iniciales, vm.NombreCompleto, vm.Documento));

        // The report and finder pages open on tabs 1 and 2, so TocarTab(0) brings Perfil back
        // before the next button.
        Tocar(vm.VerMiInformeCommand);
        En<InformePage>();
        TocarTab(0);
        Tocar(vm.BuscarInformesDeTercerosCommand);
        En<LocalizadorPage>();
        TocarTab(0);
        Tocar(vm.BusquedaAvanzadaCommand);
        En<BusquedaAvanzadaPage>();
        Volver();
        Tocar(vm.CompartirAppCommand);
        En<InvitarAmigosPage>();
    }

    [Fact]
    public void CompartirLaAppDaElTextoYElEnlaceConElDocumento()
    {
        IniciarSesion("23456789", "Gomez2024");
        Tocar(Vm<PerfilViewModel>().CompartirAppCommand);
        Tocar(Vm<InvitarAmigosViewModel>().CompartirCommand);

        // The share request is read back as the last entry in Dispositivo.Avisos.
        var compartido = Dispositivo.Avisos.Last();
        Assert.StartsWith("compartir «TalsaVan»: ¡Hola! Registrate en TalsaVan y consultá tu informe", compartido);
        // "23456789" in hex, its first byte moved to the end.
        Assert.EndsWith($" {Constantes.UrlSitioTalsaVan}/descargar?t=3334353637383932", compartido);
    }

    [Fact]
    public void CerrarSesionPreguntaYAlConfirmarCierraEnElServidorYVuelveAlLogin()
    {
        IniciarSesion("23456789", "Gomez2024");
        // Pages are opened on several tabs first, so the check after logging out shows every tab's
        // navigation stack is back to one page.
        Tocar(Vm<PerfilViewModel>().BusquedaAvanzadaCommand);
        TocarTab(1);
        TocarTab(3);
        TocarTab(4);
        var menu = Vm<MenuViewModel>();
        Assert.Equal("10 CRÉDITOS", menu.Creditos);
        // The five rows are in this order, so Items[4] below is Cerrar Sesión and Items[2] is
        // Ajustes.
        Assert.Equal(["Mi Cuenta", "Cambiar Clave", "Ajustes", "Reclamos", "Cerrar Sesión"], menu.Items.Select(i => i.Title));
        var token = Dispositivo.EnUI(() => App.Sesion.TokenUR);

        Tocar(menu.MenuSeleccionadoCommand, menu.Items[4]);
        Assert.Equal(("¿Estas seguro que querés cerrar sesión?", "Cerrar Sesión", "Cancelar"), (Alerta().Mensaje, Alerta().Aceptar, Alerta().Cancelar));
        // Cancelling the confirmation leaves the menu open and the token unchanged.
        Responder(false);
        En<MenuPage>();
        Assert.Equal(token, Dispositivo.EnUI(() => App.Sesion.TokenUR));

        Tocar(menu.MenuSeleccionadoCommand, menu.Items[4]);
        Responder(true);
        En<LoginPage>();
        Assert.True(string.IsNullOrEmpty(Dispositivo.EnUI(() => App.Sesion.TokenUR)));
        // The server no longer resolves the old token, so logging out also closed the session
        // there.
        Assert.Null(Estado.UsuarioDelToken(token, out _));
        Assert.All(Dispositivo.EnUI(() => Shell.Current.Items.OfType<TabBar>().Single().Items.Select(t => t.Navigation.NavigationStack.Count).ToList()),
            cantidad => Assert.Equal(1, cantidad));

        // Logged in again as someone else (0 credits, no notifications), each tab shows that person on its first visit.
        IniciarSesion("33444555", "Acosta2024");
        Assert.Equal("Pablo Nicolás Acosta", Vm<PerfilViewModel>().NombreCompleto);
        TocarTab(1);
        Assert.Contains("<li>DNI: 33444555</li>", Vm<InformeViewModel>().ContenidoHtml.Html);
        TocarTab(2);
        Assert.Equal("0 créditos", Vm<LocalizadorViewModel>().Creditos);
        TocarTab(3);
        Assert.True(Vm<NotificacionesViewModel>().SinNotificaciones);
        TocarTab(4);
        // menu is the instance taken before logging out, so its credits text must have refreshed
        // for the new user.
        Assert.Equal("0 CRÉDITOS", menu.Creditos);

        // Ajustes failing on the server (here its sessions are closed) shows the menu's alert.
        Estado.CerrarSesiones(Estado.CuentaPorDocumento("33444555"));
        Tocar(menu.MenuSeleccionadoCommand, menu.Items[2]);
        Assert.Equal("Ocurrió un inconveniente en la operación.\nPor favor, intenta más tarde.", Alerta().Mensaje);
        Responder();
    }

    [Fact]
    public void MiCuentaMuestraLaCuentaComoLaTieneElServidor()
    {
        // The expiry date is set on the server before login, and Mi cuenta shows it as
        // day-month-year: 2 January 2030 becomes 02-01-2030.
        Estado.UsuarioPorId(1).FechaVencimientoDni = new DateOnly(2030, 1, 2);
        IniciarSesion("23456789", "Gomez2024");
        var vm = AbrirMiCuenta();

        Assert.Equal(("23.456.789", "02-01-2030", "Martín Alejandro Gómez", "Masculino"), (vm.Dni, vm.VencimientoDni, vm.NombreCompleto, vm.Genero));
        Assert.Equal(("martin.gomez@correo.example", "(11) 55551234"), (vm.Email, vm.Celular));
        // The address shows on two lines: street and number on the first, and floor, apartment,
        // neighborhood and city on the second.
        Assert.Equal(("Av. Rivadavia 4521", "Piso 3, Depto B, Caballito, Capital Federal"), (vm.Domicilio, vm.DetalleDomicilio));
    }

    [Fact]
    public void ElVencimientoElNombreYElDomicilioSeGuardanEnElServidor()
    {
        // An account with no address on record.
        var usuario = Estado.UsuarioPorId(1);
        Estado.PersonaDe(usuario).Domicilios.Clear();
        IniciarSesion("23456789", "Gomez2024");
        var cuenta = AbrirMiCuenta();

        Tocar(cuenta.EditarDocumentoCommand);
        var documento = Vm<EdicionDocumentoViewModel>();
        // The view model takes a DateTime, while the server keeps only the date, so the check uses
        // a DateOnly.
        Escribir(() => documento.FechaVencimientoDni = new DateTime(2033, 1, 15));
        Tocar(documento.GuardarVencimientoCommand);
        Assert.Equal(new DateOnly(2033, 1, 15), usuario.FechaVencimientoDni);
        En<MiCuentaPage>();
        Assert.Equal("15-01-2033", cuenta.VencimientoDni);

        Tocar(cuenta.EditarRazonSocialCommand);
        var nombre = Vm<EdicionRazonSocialViewModel>();
        Escribir(() => nombre.Nombre = "Martin2");
        Tocar(nombre.GuardarNombreCommand);
        // A digit in the name is refused by the view model, and the server record keeps the old
        // name.
        Assert.Equal("El nombre solo acepta letras", nombre.MensajeErrorNombre);
        Assert.Equal("Martín Alejandro", usuario.Nombre);
        // Lower-case input is saved capitalized word by word, with accents kept.
        Escribir(() => (nombre.Nombre, nombre.Apellido) = ("martín ezequiel", "gómez paz"));
        Tocar(nombre.GuardarNombreCommand);
        Assert.Equal(("Martín Ezequiel", "Gómez Paz"), (usuario.Nombre, usuario.Apellido));
        Assert.Equal("Martín Ezequiel Gómez Paz", cuenta.NombreCompleto);

        Tocar(cuenta.EditarDomicilioCommand);
        var domicilio = Vm<EdicionDomicilioViewModel>();
        // With no address on record, no province is preselected.
        Assert.Null(domicilio.Provincia);
        Escribir(() => (domicilio.Calle, domicilio.Numero, domicilio.Localidad) = ("San Martín", "120", "Villa María"));
        Tocar(domicilio.GuardarDomicilioCommand);
        // Saving without a province raises an alert and stores nothing on the server.
        Assert.Equal("Seleccioná una provincia.", Alerta().Mensaje);
        Responder();
        Assert.True(string.IsNullOrEmpty(usuario.Domicilio?.Calle));
        Escribir(() => domicilio.Provincia = domicilio.Provincias.Single(p => p.Descripcion == "Córdoba"));
        Tocar(domicilio.GuardarDomicilioCommand);
        // The chosen province is stored by its id, 12441 for Córdoba in the list the page offers.
        Assert.Equal(("San Martín", "120", "Villa María", 12441), (usuario.Domicilio.Calle, usuario.Domicilio.Numero, usuario.Domicilio.Localidad, usuario.Domicilio.IdProvincia));
        En<MiCuentaPage>();
        // Mi cuenta rebuilds both address lines from the saved fields and shows the province by
        // name.
        Assert.Equal(("San Martín 120", "Villa María, Córdoba"), (cuenta.Domicilio, cuenta.DetalleDomicilio));

        // A save that fails on the server (its sessions closed) says so, and the date stays.
        Tocar(cuenta.EditarDocumentoCommand);
        documento = Vm<EdicionDocumentoViewModel>();
        Estado.CerrarSesiones(usuario);
        Escribir(() => documento.FechaVencimientoDni = new DateTime(2034, 1, 15));
        Tocar(documento.GuardarVencimientoCommand);
        Assert.Equal("No fue posible guardar los cambios.\nPor favor, intentá nuevamente.", Alerta().Mensaje);
        Responder();
        // The failed save leaves the stored date at 2033.
        Assert.Equal(new DateOnly(2033, 1, 15), usuario.FechaVencimientoDni);
    }

    [Fact]
    public void ElEmailNuevoSeGuardaConElCodigoDelBuzon()
    {
        IniciarSesion("23456789", "Gomez2024");
        Tocar(AbrirMiCuenta().EditarEmailCommand);
        var email = Vm<EdicionEmailViewModel>();
        Escribir(() => email.Email = "martin.nuevo@correo.example");
        Tocar(email.GuardarEmailCommand);
        var token = Vm<EdicionEmailTokenViewModel>();
        // The verification code goes to the new address, not the current one.
        Assert.Equal("martin.nuevo@correo.example", Estado.Buzon.Mensajes.Last().Destino);
        var codigo = UltimoCodigo();

        // The wrong code is whichever of 998 or 999 differs from the real code, so it can never
        // match.
        IngresarCodigo(token, codigo == "999" ? "998" : "999");
        Tocar(token.EnviarCodigoCommand);
        Assert.Equal("El código de verificación es incorrecto.", token.MensajeError);
        // After the wrong code the server keeps the old address.
        Assert.Equal("martin.gomez@correo.example", Estado.UsuarioPorId(1).Email);

        IngresarCodigo(token, codigo);
        Tocar(token.EnviarCodigoCommand);
        Assert.Equal("martin.nuevo@correo.example", Estado.UsuarioPorId(1).Email);
        // The Mi cuenta view model shows the new address too.
        Assert.Equal("martin.nuevo@correo.example", Vm<MiCuentaViewModel>().Email);
    }

    [Fact]
    public void ElCelularNuevoSeGuardaValidadoConElCodigoSms()
    {
        IniciarSesion("29888999", "Herrera2022");
        Tocar(AbrirMiCuenta().EditarCelularCommand);
        var celular = Vm<EdicionCelularViewModel>();
        // Area 351 plus six digits makes nine digits, one short of the ten required, so no SMS
        // goes out.
        Escribir(() => (celular.Area, celular.Celular) = ("351", "456789"));
        Tocar(celular.EnviarSmsCommand);
        Assert.Equal("El número no es válido, debes ingresar 10 dígitos.", Alerta().Mensaje);
        Responder();
        Assert.Empty(Estado.Buzon.Mensajes);

        // Seven digits after area 351 make ten, so the SMS is sent and its code is taken from the
        // mailbox.
        Escribir(() => celular.Celular = "4445566");
        Tocar(celular.EnviarSmsCommand);
        var token = Vm<EdicionCelularTokenViewModel>();
        IngresarCodigo(token, UltimoCodigo());
        Tocar(token.EnviarCodigoCommand);
        var usuario = Estado.UsuarioPorId(5);
        // The server stores area and number separately and marks the phone as validated.
        Assert.Equal(("351", "4445566", true), (usuario.CodArea, usuario.Numero, usuario.CelularValidado));
        Assert.Equal("(351) 4445566", Vm<MiCuentaViewModel>().Celular);
    }

    [Fact]
    public void CambiarLaClaveSigueLaSesionConElTokenNuevoYLuegoEntraConLaNueva()
    {
        IniciarSesion("23456789", "Gomez2024");
        AbrirDelMenu(OpcionMenu.CambiarClave);
        var vm = Vm<CambiarClaveViewModel>();
        Escribir(() => (vm.ClaveActual, vm.ClaveNueva, vm.ClaveRepetida) = ("Otra2024x", "Nueva2025", "Nueva2025"));
        Tocar(vm.CambiarClaveCommand);
        // A wrong current password is reported in its own field, and the stored password does not
        // change.
        Assert.Equal("La clave es incorrecta", vm.ClaveActualMensajeError);
        Assert.Equal("Gomez2024", Estado.UsuarioPorId(1).Clave);

        // The token is read before the successful change so it can be compared with the one after
        // it.
        var token = Dispositivo.EnUI(() => App.Sesion.TokenUR);
        Escribir(() => vm.ClaveActual = "Gomez2024");
        Tocar(vm.CambiarClaveCommand);
        En<PerfilPage>();
        Assert.Equal("Nueva2025", Estado.UsuarioPorId(1).Clave);
        var nuevo = Dispositivo.EnUI(() => App.Sesion.TokenUR);
        // The change issues a new token that the server resolves to the same user, so the session
        // continues without a new login.
        Assert.NotEqual(token, nuevo);
        Assert.Same(Estado.UsuarioPorId(1), Estado.UsuarioDelToken(nuevo, out _));

        TocarTab(4);
        var menu = Vm<MenuViewModel>();
        // Logging out and back in with the new password proves the server kept it.
        Tocar(menu.MenuSeleccionadoCommand, menu.Items.Single(i => i.Opcion == OpcionMenu.CerrarSesion));
        Responder(true);
        var login = Vm<LoginViewModel>();
        Escribir(() => login.Documento = "23456789");
        Tocar(login.LoginCommand);
        var clave = Vm<LoginClaveViewModel>();
        Escribir(() => clave.Clave = "Nueva2025");
        Tocar(clave.IniciarSesionCommand);
        En<PerfilPage>();
    }

    [Fact]
    public void LosAjustesGuardanLasNotificacionesYAbrenSusEnlaces()
    {
        // The version given to IniciarTelefono is the one Ajustes shows.
        IniciarTelefono("2.4.0");
        IniciarSesion("29888999", "Herrera2022");
        AbrirDelMenu(OpcionMenu.Ajustes);
        var vm = Vm<AjustesViewModel>();
        Assert.Equal((false, "2.4.0"), (vm.RecibeNotificaciones, vm.NroVersionApp));

        // The user's first toggle is saved, though the server's value (off) fired no Toggled.
        Escribir(() => vm.RecibeNotificaciones = true);
        Calma();
        Assert.True(Estado.UsuarioPorId(5).RecibeNotificaciones);

        // With no network the switch-off fails: a connection alert shows, and both the switch and
        // the server value stay on.
        Dispositivo.HayRed = false;
        Escribir(() => vm.RecibeNotificaciones = false);
        Calma();
        Assert.StartsWith("Hubo un problema con la conexión", Alerta().Mensaje);
        Responder();
        Dispositivo.HayRed = true;
        Assert.True(vm.RecibeNotificaciones);
        Assert.True(Estado.UsuarioPorId(5).RecibeNotificaciones);

        Tocar(vm.LlamarContactoCommand);
        Tocar(vm.VerTerminosYCondicionesCommand);
        Tocar(vm.VerPoliticaPrivacidadCommand);
        Tocar(vm.VerPoliticasSeguridadCommand);
        // Dispositivo.Avisos logs each opened link with a "se abre " prefix, which is stripped
        // here before comparing the phone link and the three legal pages.
        Assert.Equal(["tel:+540000000000", "https://www.legales.example/es/legales/terminos-condiciones",
            "https://www.legales.example/es/legales/politica-privacidad", "https://www.legales.example/es/legales/seguridad-informacion"],
            Dispositivo.Avisos.TakeLast(4).Select(a => a.Replace("se abre ", "")));

        Tocar(vm.MostrarAlertaCommand);
        // Hiding the alert keeps Ajustes open, and the delete button is tapped only after the
        // alert is shown again.
        Tocar(vm.OcultarAlertaCommand);
        Assert.False(vm.AlertaVisible);
        En<AjustesPage>();
        Tocar(vm.MostrarAlertaCommand);
        Assert.True(vm.AlertaVisible);
        Tocar(vm.EliminarCuentaCommand);
        En<EliminarCuentaPage>();
    }

    [Fact]
    public void EliminarLaCuentaLaBorraDelServidorYElDocumentoVuelveAlAlta()
    {
        IniciarSesion("29888999", "Herrera2022");
        AbrirDelMenu(OpcionMenu.Ajustes);
        Tocar(Vm<AjustesViewModel>().EliminarCuentaCommand);
        var vm = Vm<EliminarCuentaViewModel>();

        Tocar(vm.SeleccionarMotivoCommand, vm.Opciones.Single(o => o.Texto == "Otro"));
        // Choosing Otro without typing a reason is refused, and the user still exists on the
        // server.
        Tocar(vm.EliminarCuentaCommand);
        Assert.Equal("No se ingresó el motivo de baja", Alerta().Mensaje);
        Responder();
        Assert.NotNull(Estado.UsuarioPorId(5));

        Tocar(vm.SeleccionarMotivoCommand, vm.Opciones.Single(o => o.Codigo == 2));
        // Option code 2 goes through with no typed text, and the user is removed from the server.
        Tocar(vm.EliminarCuentaCommand);
        Assert.Null(Estado.UsuarioPorId(5));
        En<ResultadoCuentaEliminadaPage>();
        var resultado = Vm<ResultadoCuentaEliminadaViewModel>();
        Assert.Equal("Tu cuenta ha sido eliminada.", resultado.PrimerTexto);
        // The session token is cleared as well.
        Assert.True(string.IsNullOrEmpty(Dispositivo.EnUI(() => App.Sesion.TokenUR)));

        Tocar(resultado.VolverCommand);
        var login = Vm<LoginViewModel>();
        Escribir(() => login.Documento = "29888999");
        Tocar(login.LoginCommand);
        // The same document now starts sign-up, as an unknown one does.
        En<DesafioDatosPersonalesPage>();
    }

    [Fact]
    public void UnaCuentaNuevaVeEnMiCuentaLoQueTieneElServidor()
    {
        // Sign-up opens the report tab, so the profile has not loaded the account when Mi cuenta opens.
        Tocar(Vm<MainViewModel>().ContinuarCommand);
        var login = Vm<LoginViewModel>();
        Escribir(() => login.Documento = "39111222");
        Tocar(login.LoginCommand);
        var datos = Vm<DesafioDatosPersonalesViewModel>();
        Escribir(() => (datos.Alta.Nombre, datos.Alta.Apellido) = ("Ezequiel", "Ibáñez"));
        Tocar(datos.ValidarDatosPersonalesCommand);
        Tocar(Vm<AltaViewModel>().ContinuarAltaCommand);
        var email = Vm<DesafioEmailViewModel>();
        Escribir(() => email.Alta.Email = "ezequiel.ibanez@correo.example");
        Tocar(email.IngresarEmailCommand);
        var codigoEmail = Vm<DesafioEmailTokenViewModel>();
        // Each code is taken from the latest mailbox message, so it is read again after the SMS
        // step.
        var codigo = UltimoCodigo();
        Escribir(() => (codigoEmail.CodigoPrimerDigito, codigoEmail.CodigoSegundoDigito, codigoEmail.CodigoTercerDigito) = (codigo[..1], codigo[1..2], codigo[2..]));
        Tocar(codigoEmail.ValidarCodigoCommand);
        var celular = Vm<DesafioCelularViewModel>();
        Escribir(() => (celular.Alta.CelularArea, celular.Alta.CelularNumero) = ("11", "47770001"));
        Tocar(celular.IngresarNumeroCelularCommand);
        var codigoSms = Vm<DesafioCelularTokenViewModel>();
        codigo = UltimoCodigo();
        Escribir(() => (codigoSms.CodigoPrimerDigito, codigoSms.CodigoSegundoDigito, codigoSms.CodigoTercerDigito) = (codigo[..1], codigo[1..2], codigo[2..]));
        Tocar(codigoSms.ValidarCodigoCommand);
        Tocar(Vm<AltaProgresoViewModel>().RealizarDesafioDniCommand);
        var dni = Vm<DesafioNroTramiteDniViewModel>();
        Escribir(() => dni.Alta.NroTramiteDni = "00690123456");
        Tocar(dni.IngresarNroTramiteCommand);
        Tocar(Vm<AltaProgresoViewModel>().FinalizarAltaCommand);
        var clave = Vm<GeneracionClaveViewModel>();
        Escribir(() => (clave.Clave, clave.ClaveRepetida) = ("Ibanez2025", "Ibanez2025"));
        Tocar(clave.CrearClaveCommand);
        En<InformePage>();

        var vm = AbrirMiCuenta();
        // Mi cuenta shows the server's values for the new account: an expiry date and a gender the
        // user never typed, and an empty address.
        Assert.Equal(("11-04-2037", "Masculino", ""), (vm.VencimientoDni, vm.Genero, vm.Domicilio));
    }

    /// <summary>The Menu tab, then a tap on the option's row.</summary>
    static void AbrirDelMenu(OpcionMenu opcion)
    {
        TocarTab(4);
        var menu = Vm<MenuViewModel>();
        Tocar(menu.MenuSeleccionadoCommand, menu.Items.Single(i => i.Opcion == opcion));
    }

    /// <summary>
    /// Also checks that MiCuentaPage is showing before its view model is taken.
    /// </summary>
    static MiCuentaViewModel AbrirMiCuenta()
    {
        AbrirDelMenu(OpcionMenu.MiCuenta);
        En<MiCuentaPage>();
        return Vm<MiCuentaViewModel>();
    }

    /// <summary>
    /// Takes dynamic so one helper serves every token view model that has the three digit
    /// properties. The code is split into first, second and rest, which needs at least two
    /// characters.
    /// </summary>
    static void IngresarCodigo(dynamic vm, string codigo) => Escribir(() =>
    {
        vm.CodigoPrimerDigito = codigo[..1];
        vm.CodigoSegundoDigito = codigo[1..2];
        vm.CodigoTercerDigito = codigo[2..];
    });
}
