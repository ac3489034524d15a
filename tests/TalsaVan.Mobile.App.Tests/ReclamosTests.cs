/*
 * Drives the Reclamos flow the way a user would tap through it: the Menu tab, the Reclamos row,
 * the address form, the type page, the document upload page and the sending. Each test first logs
 * in through the base class. AbrirReclamos and AbrirTipos then walk to the page under test, and
 * Elegir answers the file picker that the app opened. The assertions read both the view models on
 * the phone and the server's Estado (its Documentos, Reclamos and accounts), so they check what
 * the app actually sent, not only what it shows. Because the tests sit in the "App" collection,
 * they run one after another against the shared static app state.
 */
using Microsoft.Maui.Controls.Handlers.Compatibility;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.ViewModels.Menu;
using TalsaVan.Mobile.App.ViewModels.Reclamos;
using TalsaVan.Mobile.App.Views.Perfil;
using TalsaVan.Mobile.App.Views.Reclamos;
using Telefono;

namespace TalsaVan.Mobile.App.Tests;

// Menu → Reclamos: the address, the type and its text, documents from the gallery and from files, and the sending.
public class ReclamosTests : PruebaApp
{
    // A 1×1 grey PNG and a one-line PDF: the app checks only the extension and sends the bytes as they are.
    static readonly byte[] Png = Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGNgAAAAAgABSK+kcQAAAABJRU5ErkJggg==");
    /// <summary>
    /// The bytes are the UTF-8 encoding of the literal; the upload test compares them byte for byte
    /// with what the server stored.
    /// </summary>
    static readonly byte[] Pdf = "%PDF-1.4\n%%EOF\n"u8.ToArray();

    /// <summary>
    /// The address form is filled from the account. Clearing three fields gives three inline
    /// errors, and the form does not move on.
    /// </summary>
    [Fact]
    public void ElDomicilioSaleDeLaCuentaYPideProvinciaLocalidadYCalle()
    {
        IniciarSesion("23456789", "Gomez2024");
        var vm = AbrirReclamos();

        // Mi Cuenta was not opened: the account is loaded for the form.
        Assert.Equal(("Capital Federal", "Caballito", "Av. Rivadavia", "4521", "3", "B"),
            (vm.Provincia?.Descripcion, vm.Localidad, vm.Calle, vm.Numero, vm.Piso, vm.Depto));

        // Localidad is a single space but still gets "Ingresá la localidad.", so whitespace counts
        // as empty here, just like the "" given for Calle.
        Escribir(() => { vm.Provincia = null; vm.Localidad = " "; vm.Calle = ""; });
        Tocar(vm.ContinuarCommand);
        Assert.Equal(("Seleccioná una provincia.", "Ingresá la localidad.", "Ingresá la calle."),
            (vm.MensajeErrorProvincia, vm.MensajeErrorLocalidad, vm.MensajeErrorCalle));
        // The errors only show inline: the page stays on ReclamosPage and no alert is raised.
        En<ReclamosPage>();
        Assert.Empty(Dispositivo.Alertas);
    }

    [Fact]
    public void SiguienteMuestraLosTiposDelServidorYLasConsideracionesDelElegido()
    {
        IniciarSesion("23456789", "Gomez2024");
        var vm = AbrirTipos();

        // The descriptions are compared element by element, so the app must list the server's
        // categories in the server's order.
        Assert.Equal(Estado.CategoriasReclamo.Select(c => c.Descripcion), vm.TiposReclamos.Select(t => t.Descripcion));
        // The description area stays hidden until a type is chosen. Setting Tipo flips it on and
        // shows that category's Detalle.
        Assert.False(vm.DescripcionVisible);
        // The type page keeps the address that the previous page carried over.
        Assert.Equal("Av. Rivadavia", vm.Domicilio.Calle);

        Escribir(() => vm.Tipo = vm.TiposReclamos[2]);
        Assert.True(vm.DescripcionVisible);
        Assert.Equal(Estado.CategoriasReclamo[2].Detalle, vm.DetalleTipoReclamo);
    }

    [Fact]
    public void LaGaleriaSubeDosPaginasComoUnDocumento()
    {
        IniciarSesion("23456789", "Gomez2024");
        var tipos = AbrirTipos();
        Escribir(() => tipos.Tipo = tipos.TiposReclamos[2]);
        Tocar(tipos.AdjuntarArchivosCommand);

        Tocar(Vm<SubirDocumentoReclamoViewModel>().AccederGaleriaCommand);
        // After the first image, an alert offers "Agregar nueva página" as its cancel button.
        // Responder(false) picks that button, so the next pick becomes page 2.
        Elegir("galería", "factura-1.png", Png);
        Assert.Equal("Agregar nueva página", Alerta().Cancelar);
        Responder(false);
        Elegir("galería", "factura-2.jpg", [0xFF, 0xD8, 0xFF, 0xD9]);
        Assert.Equal("Finalizar", Alerta().Aceptar);
        // On the second image, "Finalizar" (accept) uploads both pages; the next Responder(true)
        // closes the "Documentación agregada" alert.
        Responder(true);
        Assert.Equal("Documentación agregada", Alerta().Titulo);
        Responder(true);

        // Both pages make up one document, named after the first file. Pages are numbered from 1,
        // and each page's format is taken from its extension.
        var documento = Assert.Single(Estado.Documentos.Values);
        Assert.Equal((Estado.CategoriasReclamo[2].Id, "factura-1.png"), (documento.IdCategoria, documento.Nombre));
        Assert.Equal([(1, "png"), (2, "jpg")], documento.Paginas.Select(p => (p.NumeroPagina, p.Formato)));
        Assert.Equal(Png, documento.Paginas[0].Datos);
        // After the upload the app returns to the same TipoReclamoViewModel instance, so the
        // chosen type and the attachment counter survive.
        Assert.Same(tipos, Vm<TipoReclamoViewModel>());
        Assert.Equal("Se ha agregado 1 documento.", tipos.DocumentosAdjuntos);
    }

    [Fact]
    public void LosArchivosSubenUnPdfYUnoNoSoportadoNoSeSube()
    {
        IniciarSesion("23456789", "Gomez2024");
        var tipos = AbrirTipos();
        Escribir(() => tipos.Tipo = tipos.TiposReclamos[0]);

        Tocar(tipos.AdjuntarArchivosCommand);
        Tocar(Vm<SubirDocumentoReclamoViewModel>().AccederAlmacenamientoCommand);
        // A PDF raises no page prompt: the confirmation alert comes straight after the pick.
        Elegir("archivos", "constancia.pdf", Pdf);
        Assert.Equal("Documentación agregada", Alerta().Titulo);
        Responder(true);
        var documento = Assert.Single(Estado.Documentos.Values);
        Assert.Equal((1, "pdf"), (documento.Paginas.Single().NumeroPagina, documento.Paginas.Single().Formato));
        Assert.Equal(Pdf, documento.Paginas[0].Datos);
        Assert.Equal("Se ha agregado 1 documento.", Vm<TipoReclamoViewModel>().DocumentosAdjuntos);

        // An unsupported file offers another one ("Agregar nuevo documento") or to give up ("Finalizar"): giving up
        // sends nothing and stays on the page.
        Tocar(tipos.AdjuntarArchivosCommand);
        Tocar(Vm<SubirDocumentoReclamoViewModel>().AccederAlmacenamientoCommand);
        Elegir("archivos", "nota.txt", [0x68, 0x6F, 0x6C, 0x61]);
        Assert.Equal(("Este tipo de documento no está soportado. Selecciona otro documento.", "Agregar nuevo documento"),
            (Alerta().Mensaje, Alerta().Aceptar));
        // "Agregar nuevo documento" opens the picker again, which the next Elegir checks through
        // ArchivoPedido.
        Responder(true);
        Elegir("archivos", "nota.txt", [0x68, 0x6F, 0x6C, 0x61]);
        Assert.Equal("Finalizar", Alerta().Cancelar);
        // Responder(false) picks "Finalizar". The document count stays at one and the app remains
        // on the upload page.
        Responder(false);
        En<SubirDocumentoReclamoPage>();
        Assert.Empty(Dispositivo.Alertas);
        Assert.Single(Estado.Documentos);

        // Giving up on an unsupported file after an image page sends that page.
        Tocar(Vm<SubirDocumentoReclamoViewModel>().AccederAlmacenamientoCommand);
        Elegir("archivos", "factura.png", Png);
        // Responder(false) here picks "Agregar nueva página". The unsupported file that follows is
        // then given up on, and only the png page is sent.
        Responder(false);
        Elegir("archivos", "nota.txt", [0x68, 0x6F, 0x6C, 0x61]);
        Responder(false);
        Assert.Equal("Documentación agregada", Alerta().Titulo);
        Responder(true);
        Assert.Equal("png", Estado.Documentos.Values.Last().Paginas.Single().Formato);
        // With two documents the counter text switches to the plural form.
        Assert.Equal("Se han agregado 2 documentos.", Vm<TipoReclamoViewModel>().DocumentosAdjuntos);
    }

    [Fact]
    public void EnviarGuardaElReclamoYElDomicilioYVuelveAlPerfil()
    {
        IniciarSesion("23456789", "Gomez2024");
        var domicilio = AbrirReclamos();
        Escribir(() =>
        {
            // The province has to be one of the instances in Provincias, which is why it is looked
            // up by description rather than built new.
            domicilio.Provincia = domicilio.Provincias.Single(p => p.Descripcion == "Mendoza");
            (domicilio.Localidad, domicilio.Calle, domicilio.Numero, domicilio.Piso, domicilio.Depto) = ("Godoy Cruz", "San Martín", "1402", "2", "A");
        });
        Tocar(domicilio.ContinuarCommand);
        var tipos = Vm<TipoReclamoViewModel>();
        Escribir(() => { tipos.Tipo = tipos.TiposReclamos[2]; tipos.Solicitud = "La factura muestra mi domicilio actual"; });
        Tocar(tipos.AdjuntarArchivosCommand);
        Tocar(Vm<SubirDocumentoReclamoViewModel>().AccederAlmacenamientoCommand);
        Elegir("archivos", "factura.pdf", Pdf);
        // This closes the "Documentación agregada" alert that follows the PDF.
        Responder(true);

        Tocar(tipos.EnviarReclamoCommand);
        var reclamo = Assert.Single(Estado.Reclamos);
        // The message carries the id the server assigned to the stored reclamo.
        Assert.Equal(("Reclamo enviado", $"Tu reclamo ha sido enviado.\nEl número asignado es: {reclamo.Id}"), (Alerta().Titulo, Alerta().Mensaje));
        Responder(true);
        En<PerfilPage>();

        // The server gets the street, number, floor and flat joined into one string ("San Martín
        // 1402 Piso 2 Depto A"), and the province id that came with the selected province.
        Assert.Equal((12446, "Mendoza", "Godoy Cruz", "San Martín 1402 Piso 2 Depto A", "La factura muestra mi domicilio actual"),
            (reclamo.IdProvincia, reclamo.Provincia, reclamo.Localidad, reclamo.Domicilio, reclamo.Solicitud));
        // Every uploaded document id is attached to the reclamo, in the same order.
        Assert.Equal(Estado.Documentos.Keys, reclamo.Documentos);
        // Sending also updates the account's address on the server and in App.Sesion. The session
        // holds IdProvincia as the string "12446", while the server holds the number.
        var cuenta = Estado.CuentaPorDocumento("23456789").Domicilio;
        Assert.Equal(("San Martín", "1402", "2", "A", "Godoy Cruz", 12446),
            (cuenta.Calle, cuenta.Numero, cuenta.Piso, cuenta.Depto, cuenta.Localidad, cuenta.IdProvincia));
        Assert.Equal(("San Martín", "12446"), Dispositivo.EnUI(() => (App.Sesion.Calle, App.Sesion.IdProvincia)));
    }

    /// <summary>The Menu tab, then its Reclamos row.</summary>
    static ReclamosViewModel AbrirReclamos()
    {
        // Tabs count from 0, so 4 is the fifth tab, the Menu.
        TocarTab(4);
        var menu = Vm<MenuViewModel>();
        // The command takes the menu item itself as its parameter.
        Tocar(menu.MenuSeleccionadoCommand, menu.Items.Single(i => i.Opcion == OpcionMenu.Reclamos));
        En<ReclamosPage>();
        return Vm<ReclamosViewModel>();
    }

    /// <summary>Reclamos with the account's address, then SIGUIENTE.</summary>
    static TipoReclamoViewModel AbrirTipos()
    {
        // Continues with the prefilled address left unchanged.
        Tocar(AbrirReclamos().ContinuarCommand);
        En<TipoReclamoPage>();
        return Vm<TipoReclamoViewModel>();
    }

    /// <summary>The user picks a file (written to the phone's folder) in the picker that the app opened.</summary>
    void Elegir(string selector, string nombre, byte[] contenido)
    {
        // Asserting ArchivoPedido first checks that the app opened the expected picker (gallery or
        // files) before a file is handed to it.
        Assert.Equal(selector, Dispositivo.ArchivoPedido);
        var ruta = Path.Combine(CarpetaTelefono, nombre);
        File.WriteAllBytes(ruta, contenido);
        Dispositivo.ElegirArchivo(ruta);
        // Waits until the app has finished handling the pick, which may raise an alert or start an
        // upload.
        Calma();
    }
}
