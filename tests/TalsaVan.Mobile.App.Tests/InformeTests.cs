using System.Text;
using Microsoft.Maui.Controls.Handlers.Compatibility;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Models.Localizador;
using TalsaVan.Mobile.App.ViewModels.Informe;
using TalsaVan.Mobile.App.ViewModels.Localizador;
using TalsaVan.Mobile.App.Views.Cuenta;
using TalsaVan.Mobile.App.Views.Informe;
using TalsaVan.Mobile.App.Views.Localizador;
using TalsaVan.Mobile.App.Models.Informe;
using Telefono;

namespace TalsaVan.Mobile.App.Tests;

// The own report (summary, full PDF, sharing) and the localizador: searches, the advanced search, a result's detail and
// the third-party report, which spends credits.
public class InformeTests : PruebaApp
{
    [Fact]
    public void ElInformePropioSeMuestraYSeGuardaUnDiaHastaQueLaSesionVence()
    {
        IniciarSesion("23456789", "Gomez2024");
        TocarTab(1);

        En<InformePage>();
        var vm = Vm<InformeViewModel>();
        Assert.Contains("<li>DNI: 23456789</li>", Web());
        Assert.Equal(Web(), Dispositivo.EnUI(() => App.Sesion.Informe.Contenido));
        // The report is cached in the session for a day: its expiry must fall between 23.9 hours
        // and 24 hours from now.
        Assert.InRange(Dispositivo.EnUI(() => App.Sesion.Informe.Vencimiento), DateTime.Now.AddHours(23.9), DateTime.Now.AddDays(1));

        // With the server's sessions closed, a new visit within the day still shows it: it is not asked for again.
        Estado.CerrarSesiones(Estado.UsuarioPorId(1));
        // The server would now reject any request, so an empty alert list proves that the revisit
        // used the cache.
        TocarTab(0);
        TocarTab(1);
        Assert.Contains("<li>DNI: 23456789</li>", Web());
        Assert.Empty(Dispositivo.Alertas);

        // A day later it is asked for again, and the expired session (401) logs out.
        Dispositivo.EnUI(() => App.Sesion.Informe = new DatosInforme { Contenido = Web(), Vencimiento = DateTime.Now.AddMinutes(-1) });
        // The expiry was set one minute in the past, so leaving the tab and coming back forces a
        // new request, which the closed session answers with 401.
        TocarTab(0);
        TocarTab(1);
        Assert.Equal("Sesión vencida", Alerta().Titulo);
        Responder();
        En<LoginPage>();
        // Logout clears both the token and the cached report. The ?? makes a single null check
        // cover both.
        Assert.Null(Dispositivo.EnUI(() => App.Sesion.TokenUR ?? App.Sesion.Informe?.Contenido));
        Assert.Empty(vm.ContenidoHtml.Html);
    }

    [Fact]
    public void ElInformeCompletoSeGuardaSeAbreYSeBorraEnLaVisitaSiguiente()
    {
        IniciarSesion("23456789", "Gomez2024");
        TocarTab(1);
        // Toolbar item 0 writes the full PDF into a folder named after the document under the
        // phone's data folder, then hands it to the launcher. The launcher's notice is the last
        // entry in Avisos.
        Tocar(Dispositivo.EnUI(() => En<InformePage>().ToolbarItems[0].Command));

        var archivo = Path.Combine(CarpetaTelefono, "23456789", "Informe_23456789.pdf");
        Assert.Equal($"Seleccione una aplicación: se abre {archivo} (application/pdf)", Dispositivo.Avisos.Last());
        // Latin1 maps each byte to one character, so the PDF's text strings can be searched as
        // written in the file.
        var pdf = Encoding.Latin1.GetString(File.ReadAllBytes(archivo));
        Assert.StartsWith("%PDF-", pdf);
        Assert.Contains("(Informe completo de Gómez Martín Alejandro)", pdf);
        Assert.Contains("(- DNI: 23456789)", pdf);

        TocarTab(0);
        TocarTab(1);
        // The next visit to the tab deletes both the file and its folder.
        Assert.False(File.Exists(archivo));
        Assert.False(Directory.Exists(Path.GetDirectoryName(archivo)));
        Assert.Empty(Dispositivo.Alertas);
    }

    [Fact]
    public void CompartirElInformeRevisaElEmailYLoEnvia()
    {
        IniciarSesion("23456789", "Gomez2024");
        TocarTab(1);
        Tocar(Dispositivo.EnUI(() => En<InformePage>().ToolbarItems[1].Command));
        En<CompartirInformePage>();
        var vm = Vm<CompartirInformeViewModel>();

        Escribir(() => vm.Email = "ana.perez@correo");
        Tocar(vm.CompartirInformeCommand);
        Assert.Equal("El formato del correo electrónico no es válido.", vm.MensajeError);
        // The malformed address is refused on the phone: nothing reaches the server's outbox.
        Assert.Empty(Estado.Buzon.Mensajes);

        Escribir(() => vm.Email = "ana.perez@correo.example");
        Tocar(vm.CompartirInformeCommand);
        Assert.Equal("El informe ha sido enviado correctamente.", Alerta().Mensaje);
        Responder();
        En<InformePage>();
        var correo = Assert.Single(Estado.Buzon.Mensajes);
        Assert.Equal(("EMAIL", "ana.perez@correo.example"), (correo.Canal, correo.Destino));
        Assert.Contains("DNI: 23456789", correo.Texto);
    }

    [Fact]
    public void ElLocalizadorMuestraLosCreditosYBuscaPorDocumentoYPorNombre()
    {
        IniciarSesion("23456789", "Gomez2024");
        TocarTab(2);
        En<LocalizadorPage>();
        var vm = Vm<LocalizadorViewModel>();
        // The account starts with 10 credits, which the consultation test below reduces to 9.
        Assert.Equal("10 créditos", vm.Creditos);

        Tocar(vm.BuscarCommand);
        Assert.Equal("Ingresá el DNI, CUIT, nombre o razón social.", vm.MensajeError);
        En<LocalizadorPage>();

        Escribir(() => vm.Busqueda = "39111222");
        Tocar(vm.BuscarCommand);
        var porDocumento = Assert.Single(Resultados());
        Assert.Equal(("Ibáñez Ezequiel", "20-39111222-4"), (porDocumento.Denominacion, porDocumento.DocumentoFormateado));

        // Volver leaves the results page and returns to the Localizador page, whose search box
        // keeps the view model's text.
        Volver();
        Escribir(() => vm.Busqueda = "sofia benitez");
        Tocar(vm.BuscarCommand);
        var porNombre = Assert.Single(Resultados());
        // The expected age is computed from the server's birth date, so the test does not depend
        // on today's date.
        Assert.Equal(("Benítez Sofía Belén", "27-30111222-5", $"({Edad("30111222")} años)", "Buenos Aires", "Humberto Primo 355, Quilmes"),
            (porNombre.Denominacion, porNombre.DocumentoFormateado, porNombre.TextoEdad, porNombre.Provincia, porNombre.TextoDireccion));
        Assert.Equal("Seleccioná a quién querés consultar", Vm<ResultadoLocalizadorViewModel>().Datos.Mensaje);
        Assert.Empty(Dispositivo.Alertas);
    }

    [Fact]
    public void ConMasResultadosQueElMaximoLaBusquedaAvanzadaAcotaLaLista()
    {
        IniciarSesion("23456789", "Gomez2024");
        Buscar("gonzalez");
        var resultados = Vm<ResultadoLocalizadorViewModel>();
        Assert.True(resultados.Datos.Resultados.Count > Constantes.MaxResultadoLocalizador);
        Assert.Equal($"Se han encontrado más de {Constantes.MaxResultadoLocalizador} resultados. \nPor favor acotá tu búsqueda.", resultados.Datos.Mensaje);
        // The advanced-search button is checked through its parent's visibility, which is what
        // hides it when results are within the maximum.
        Assert.True(Dispositivo.EnUI(() => Pagina.GetVisualTreeDescendants().OfType<Button>().Single(b => b.Text == "BÚSQUEDA AVANZADA").Parent is VisualElement { IsVisible: true }));

        Tocar(resultados.BusquedaAvanzadaCommand);
        En<BusquedaAvanzadaPage>();
        var vm = Vm<BusquedaAvanzadaViewModel>();
        // The advanced search opens with the typed text carried over as the name.
        Assert.Equal("gonzalez", vm.Datos.Denominacion);
        Escribir(() =>
        {
            vm.Datos.Categoria = vm.Categorias.Single(c => c.Texto == "Personas");
            vm.Datos.EdadDesde = 35;
            vm.Datos.EdadHasta = 50;
            vm.Datos.Provincia = vm.Provincias.Single(p => p.Descripcion == "Santa Fe");
        });
        Tocar(vm.BuscarCommand);

        var acotados = Resultados();
        // With category, age range and province set, exactly five of the matches remain, all in
        // range. No further results are flagged.
        Assert.Equal(5, acotados.Count);
        Assert.All(acotados, r => Assert.Equal("Santa Fe", r.Provincia));
        Assert.All(acotados, r => Assert.InRange(r.Edad.Value, 35, 50));
        Assert.False(Vm<ResultadoLocalizadorViewModel>().Datos.HayMasResultados);
        Assert.Empty(Dispositivo.Alertas);
    }

    [Fact]
    public void ElDetalleMuestraLosDomiciliosYConsultarGastaUnCredito()
    {
        IniciarSesion("23456789", "Gomez2024");
        Buscar("39111222");
        Tocar(Vm<ResultadoLocalizadorViewModel>().VerDetalleCommand, Resultados()[0]);
        En<DetalleResultadoPage>();
        Assert.True(Vm<DetalleResultadoViewModel>().SinDomicilios);
        // The first person has no addresses: the flag is set, and the "Sin Domicilio" label is
        // visible.
        Assert.True(Dispositivo.EnUI(() => Pagina.GetVisualTreeDescendants().OfType<Label>().Single(l => l.Text == "Sin Domicilio").IsVisible));

        // Two Volver steps lead back from the detail through the results. Buscar then selects tab
        // 2 again anyway.
        Volver();
        Volver();
        Buscar("gonzalez agustina");
        Tocar(Vm<ResultadoLocalizadorViewModel>().VerDetalleCommand, Resultados()[0]);
        var detalle = Vm<DetalleResultadoViewModel>();
        Assert.False(detalle.SinDomicilios);
        var domicilio = Assert.Single(detalle.Resultado.Domicilios);
        Assert.Equal(("Santa Fe", "Lamadrid 1321"), (domicilio.ProvinciaFormateada, domicilio.Direccion));

        Tocar(detalle.ConsultarCommand);
        var informe = En<InformeTerceroPage>();
        Assert.Equal("27-25226729-3", Dispositivo.EnUI(() => informe.Title));
        Assert.Contains("<li>DNI: 25226729</li>", Web());
        // Consulting spends one credit, from 10 to 9. The check covers both the server and the
        // badge on tab 2, read from the Shell renderer's bottom view; a hidden badge counts as 0.
        Assert.Equal(9, Estado.UsuarioPorId(1).Creditos);
        Assert.Equal(9, Dispositivo.EnUI(() => ((ShellRenderer)Shell.Current.Handler).BottomView.GetBadge(2) is { IsVisible: true } b ? b.Number : 0));

        Tocar(Vm<InformeTerceroViewModel>().VerInformeCompletoCommand);
        // The folder and file are named after the CUIT digits without hyphens: 27-25226729-3 gives
        // 27252267293.
        var archivo = Path.Combine(CarpetaTelefono, "27252267293", "Informe_27252267293.pdf");
        Assert.Equal($"Seleccione una aplicación: se abre {archivo} (application/pdf)", Dispositivo.Avisos.Last());
        Assert.Contains("(Informe completo de González Agustina)", Encoding.Latin1.GetString(File.ReadAllBytes(archivo)));

        // Three Volver steps go from the report to the detail, the results and the Localizador,
        // whose credits text must show the spent credit.
        Volver();
        Volver();
        Volver();
        En<LocalizadorPage>();
        Assert.Equal("9 créditos", Vm<LocalizadorViewModel>().Creditos);
        Assert.Empty(Dispositivo.Alertas);
    }

    [Fact]
    public void SinCreditosElInformeDeTerceroLoDiceYSinInformeCompleto()
    {
        IniciarSesion("35111222", "Romero2024");
        Buscar("39111222");
        Tocar(Vm<ResultadoLocalizadorViewModel>().VerDetalleCommand, Resultados()[0]);
        Tocar(Vm<DetalleResultadoViewModel>().ConsultarCommand);

        En<InformeTerceroPage>();
        // With no credits the refusal is shown inside the report's HTML rather than as an alert.
        Assert.Contains("No tenés créditos disponibles", Web());
        Assert.Equal(0, Estado.CuentaPorDocumento("35111222").Creditos);

        // The failed full report is shown as an alert, but the unchanged Errores count shows that
        // it is not recorded as an error.
        var errores = Dispositivo.Errores.Count;
        Tocar(Vm<InformeTerceroViewModel>().VerInformeCompletoCommand);
        Assert.Equal("Ocurrió un problema al obtener el informe completo.", Alerta().Mensaje);
        Responder();
        Assert.Equal(errores, Dispositivo.Errores.Count);
        En<InformeTerceroPage>();
    }

    [Fact]
    public void PasadoElLimiteDiarioLaConsultaAvisaYVuelveYLaBusquedaAvisa()
    {
        IniciarSesion("23456789", "Gomez2024");
        Buscar("gonzalez agustina");
        Tocar(Vm<ResultadoLocalizadorViewModel>().VerDetalleCommand, Resultados()[0]);
        // The daily use for user 1 and today is set to the limit, so the next consultation is over
        // it. The credits stay at 10 because none is spent.
        Estado.UsoDiario[(1, DateOnly.FromDateTime(DateTime.Now))] = Estado.Ajustes.LimiteDiario;

        Tocar(Vm<DetalleResultadoViewModel>().ConsultarCommand);
        const string limite = "Has llegado al límite de consultas realizadas de Informes de Terceros. Por favor, intentá nuevamente luego de cumplidas 24 hs.";
        Assert.Equal(limite, Alerta().Mensaje);
        Responder();
        En<DetalleResultadoPage>();
        Assert.Equal(10, Estado.UsuarioPorId(1).Creditos);

        Volver();
        Volver();
        // The search box still holds the earlier text, so the search is sent and refused with the
        // same limit message.
        Tocar(Vm<LocalizadorViewModel>().BuscarCommand);
        Assert.Equal(limite, Alerta().Mensaje);
        Responder();
        En<LocalizadorPage>();
    }

    /// <summary>A search from the Localizador tab, which opens the results page.</summary>
    static void Buscar(string busqueda)
    {
        TocarTab(2);
        var vm = Vm<LocalizadorViewModel>();
        Escribir(() => vm.Busqueda = busqueda);
        Tocar(vm.BuscarCommand);
        En<ResultadoLocalizadorPage>();
    }

    /// <summary>
    /// Reads the list held by the results view model, not the rows drawn on the page.
    /// </summary>
    static IList<ResultadoLocalizador> Resultados() => Vm<ResultadoLocalizadorViewModel>().Datos.Resultados;

    /// <summary>The HTML of the page's WebView.</summary>
    static string Web() => Dispositivo.EnUI(() => ((HtmlWebViewSource)Pagina.GetVisualTreeDescendants().OfType<WebView>().Single().Source).Html);

    int Edad(string documento)
    {
        var nacimiento = Estado.PersonaPorDocumento(documento).FechaNacimiento.Value;
        var hoy = DateOnly.FromDateTime(DateTime.Today);
        // Subtracts one when this year's birthday is still ahead. For example, 35 years between
        // the two years with the birthday not yet reached gives 34.
        return hoy.Year - nacimiento.Year - (nacimiento.AddYears(hoy.Year - nacimiento.Year) > hoy ? 1 : 0);
    }
}
