/*
 * Drives password recovery from "¿Olvidaste tu clave?" through the app's pages, then checks the
 * accounts and mailbox held by the server's Estado. AbrirRecupero enters a document and opens
 * recovery, and Elegir picks a method and asks for the code. The server records each code in its
 * Buzon; UltimoCodigo reads the latest one, and IngresarCodigo spreads it over the five digit
 * fields. When the phone has to be validated, ResponderPregunta handles the e-mail check and the
 * question first. CambiarClave and Ingresar then set the new password and sign in with it.
 */
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.ViewModels;
using TalsaVan.Mobile.App.ViewModels.Cuenta;
using TalsaVan.Mobile.App.Views.Cuenta;
using TalsaVan.Mobile.App.Views.Perfil;
using Telefono;

namespace TalsaVan.Mobile.App.Tests;

// Password recovery from "¿Olvidaste tu clave?": a code by e-mail or SMS, or, for a phone not validated, the e-mail
// check and a question before the SMS code registers the phone; then the new password and the result page.
public class RecuperoTests : PruebaApp
{
    /// <summary>
    /// Recovery by e-mail changes the password but must leave an unvalidated phone unvalidated.
    /// </summary>
    [Fact]
    public void PorEmailConElCodigoDelBuzonCambiaLaClaveYEntra()
    {
        // Herrera's phone is not validated: a right e-mail code must not register it (slip T1).
        var inicio = AbrirRecupero("29888999");
        Elegir(inicio, RecuperoClaveMetodo.Email);
        // [^1] is the newest message, the one that choosing the method just sent.
        Assert.Equal(("EMAIL", "gherrera@correo.example"), (Estado.Buzon.Mensajes[^1].Canal, Estado.Buzon.Mensajes[^1].Destino));
        IngresarCodigo(UltimoCodigo());

        var nueva = Vm<RecuperarClaveGenerarNuevaViewModel>();
        // "Nueva25" has 7 characters, one short of 8, so it is rejected with the length message.
        // The page stays, and CambiarClave retries on it.
        Escribir(() => (nueva.ClaveNueva, nueva.ClaveRepetida) = ("Nueva25", "Nueva25"));
        Tocar(nueva.GenerarClaveCommand);
        Assert.Equal("Debe ser alfanumérica de 8 a 12 dígitos", nueva.ClaveMensajeError);
        CambiarClave("Herrera2025");

        var usuario = Estado.CuentaPorDocumento("29888999");
        Assert.Equal(("Herrera2025", false), (usuario.Clave, usuario.CelularValidado));
        Ingresar();
    }

    [Fact]
    public void PorSmsAlCelularValidadoCambiaLaClaveYEntra()
    {
        // For a validated phone the SMS code is sent at once, with no e-mail check or question.
        var inicio = AbrirRecupero("23456789");
        Elegir(inicio, RecuperoClaveMetodo.Celular);
        Assert.Equal(("SMS", "11 55551234"), (Estado.Buzon.Mensajes[^1].Canal, Estado.Buzon.Mensajes[^1].Destino));
        IngresarCodigo(UltimoCodigo());

        CambiarClave("Gomez2025");
        Assert.Equal("Gomez2025", Estado.CuentaPorDocumento("23456789").Clave);
        Ingresar();
    }

    [Fact]
    public void PorSmsSinCelularValidadoVerificaEmailYPreguntaYRegistraElCelular()
    {
        var inicio = AbrirRecupero("29888999");
        // The SMS option itself reports that the phone still has to be validated.
        Assert.True(inicio.Opciones.Single(o => o.Metodo == RecuperoClaveMetodo.Celular).DebeValidarCelular);
        Elegir(inicio, RecuperoClaveMetodo.Celular);
        // The e-mail check and a right answer come before any SMS; the SMS then goes to the number
        // stored on the account.
        ResponderPregunta("gherrera@correo.example", bien: true);
        Assert.Equal(("SMS", "351 4567890"), (Estado.Buzon.Mensajes[^1].Canal, Estado.Buzon.Mensajes[^1].Destino));
        IngresarCodigo(UltimoCodigo());

        // A right code registers the phone on the server (area, number and validated flag).
        // GenerarNuevaClaveCommand then leads on to the new password.
        En<RecuperarClaveCelularValidadoPage>();
        var usuario = Estado.CuentaPorDocumento("29888999");
        Assert.Equal(("351", "4567890", true), (usuario.CodArea, usuario.Numero, usuario.CelularValidado));
        Tocar(Vm<RecuperarClaveViewModel>().GenerarNuevaClaveCommand);
        CambiarClave("Herrera2025");
        Assert.Equal("Herrera2025", usuario.Clave);
    }

    [Fact]
    public void UnaRespuestaErroneaMuestraElResultadoFallido()
    {
        // Chooses SMS for the unvalidated phone, then gives a wrong answer to the question.
        Elegir(AbrirRecupero("29888999"), RecuperoClaveMetodo.Celular);
        ResponderPregunta("gherrera@correo.example", bien: false);

        En<RecuperarClaveResultadoPage>();
        var resultado = Vm<RecuperarClaveResultadoViewModel>();
        // A failure shows the "VOLVER" button, and "VOLVER" leads back to login.
        Assert.Equal(("Tu identidad no fue validada.", "VOLVER"), (resultado.PrimerTexto, resultado.BotonTexto));
        Tocar(resultado.ContinuarCommand);
        En<LoginPage>();
        var usuario = Estado.CuentaPorDocumento("29888999");
        // Nothing changes on the account, and no SMS is ever sent.
        Assert.Equal(("Herrera2022", false), (usuario.Clave, usuario.CelularValidado));
        Assert.DoesNotContain(Estado.Buzon.Mensajes, m => m.Canal == "SMS");
    }

    /// <summary>Login with the document, then "¿Olvidaste tu clave?".</summary>
    static RecuperarClaveInicioViewModel AbrirRecupero(string documento)
    {
        Tocar(Vm<MainViewModel>().ContinuarCommand);
        var login = Vm<LoginViewModel>();
        Escribir(() => login.Documento = documento);
        Tocar(login.LoginCommand);
        Tocar(Vm<LoginClaveViewModel>().RecuperarClaveCommand);
        En<RecuperarClaveInicioPage>();
        return Vm<RecuperarClaveInicioViewModel>();
    }

    /// <summary>Picks the option (its area and number as they come) and CONTINUAR.</summary>
    static void Elegir(RecuperarClaveInicioViewModel inicio, RecuperoClaveMetodo metodo)
    {
        Tocar(inicio.SeleccionarOpcionCommand, inicio.Opciones.Single(o => o.Metodo == metodo));
        Tocar(inicio.EnviarCodigoCommand);
    }

    /// <summary>The e-mail check, then the one question, answered right (the server's IdCorrecta) or wrong.</summary>
    void ResponderPregunta(string email, bool bien)
    {
        var verificar = Vm<RecuperarClaveVerificarEmailViewModel>();
        Escribir(() => verificar.Email = email);
        Tocar(verificar.GenerarCuestionarioCommand);
        En<RecuperarClaveCuestionarioPage>();
        var cuestionario = Vm<RecuperarClaveCuestionarioViewModel>();
        // The right option id is read from the server's Consultas, keyed by the consultation id
        // the app holds. With bien true the First picks the right option; with false it picks the
        // first wrong one.
        var correcta = Estado.Consultas[cuestionario.ConsultaVid.IdConsultaVid].Pregunta.IdCorrecta;
        Tocar(cuestionario.SeleccionarRespuestaCommand, cuestionario.Pregunta.Opciones.First(o => (o.IdOpcion == correcta) == bien));
        Tocar(cuestionario.ResponderPreguntaCommand);
    }

    static void IngresarCodigo(string codigo)
    {
        var token = Vm<RecuperarClaveTokenViewModel>();
        // The code is sliced one character per field, so "12345" becomes "1","2","3","4","5".
        // codigo[4..] takes whatever remains.
        Escribir(() => (token.CodigoPrimerDigito, token.CodigoSegundoDigito, token.CodigoTercerDigito, token.CodigoCuartoDigito, token.CodigoQuintoDigito) =
            (codigo[..1], codigo[1..2], codigo[2..3], codigo[3..4], codigo[4..]));
        Tocar(token.ValidarCodigoCommand);
    }

    /// <summary>The new password, twice, then ACEPTAR: the successful result page.</summary>
    static void CambiarClave(string clave)
    {
        var nueva = Vm<RecuperarClaveGenerarNuevaViewModel>();
        Escribir(() => (nueva.ClaveNueva, nueva.ClaveRepetida) = (clave, clave));
        Tocar(nueva.GenerarClaveCommand);
        En<RecuperarClaveResultadoPage>();
        // "INGRESAR" marks the successful result, as opposed to "VOLVER" on failure.
        Assert.Equal("INGRESAR", Vm<RecuperarClaveResultadoViewModel>().BotonTexto);
    }

    /// <summary>INGRESAR signs in with the new password.</summary>
    static void Ingresar()
    {
        Tocar(Vm<RecuperarClaveResultadoViewModel>().ContinuarCommand);
        En<PerfilPage>();
        Assert.Empty(Dispositivo.Alertas);
    }
}
