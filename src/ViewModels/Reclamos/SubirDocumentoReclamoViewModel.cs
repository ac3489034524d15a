/*
 * Lets the user attach a claim document from the camera, the photo gallery or file storage,
 * collecting one or more pages and uploading them in a single base64 request. Each of the three
 * commands checks its permission, sets IsBusy, runs SubirDocumento to fill paginasDocumento, then
 * runs EnviarDocumentos to build and send the request, and finally navigates back. The page list
 * is shared state: SubirDocumento fills it, EnviarDocumentos reads and clears it, and each
 * command's finally block clears it again, so a cancelled or failed attempt leaves nothing behind
 * for the next one. TipoReclamo comes from the "CategoriaDocumentacion" navigation query and
 * supplies the category id sent with the upload.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Models.Documentacion;
using TalsaVan.Mobile.App.Services.Pelvelix.Documentacion;
using TalsaVan.Mobile.App.Utils.Helpers;

namespace TalsaVan.Mobile.App.ViewModels.Reclamos;

[QueryProperty(nameof(TipoReclamo), "CategoriaDocumentacion")]
public partial class SubirDocumentoReclamoViewModel : BaseViewModel
{
    private readonly DocumentacionService documentacionService;

    /// <summary>
    /// Fixed list of accepted extensions, built in the constructor. MultiplesPaginas decides
    /// whether the user is offered to add another page after this file.
    /// </summary>
    private IList<FormatoDocumentacion> formatosSoportados;
    /// <summary>
    /// Pages in the order they were picked. That order becomes NumeroPagina in the request.
    /// </summary>
    private IList<FileResult> paginasDocumento;

    public SubirDocumentoReclamoViewModel(DocumentacionService documentacionService)
    {
        this.documentacionService = documentacionService;
        this.paginasDocumento = new List<FileResult>();

        Title = "Reclamos";
        // Must run before any command, since EsDocumentoSoportado searches this list.
        CargarFormatosSoportados();
    }

    /// <summary>
    /// Set through the QueryProperty attribute. EnviarDocumentos reads its Id, so it must be
    /// assigned before an upload.
    /// </summary>
    [ObservableProperty]
    CategoriaDocumentacionDto tipoReclamo;

    [RelayCommand]
    private async Task TomarFoto()
    {
        try
        {
            var resultadoPermisoCamara = await PermisosHelper.SolicitarPermisoCamara();

            if (resultadoPermisoCamara != PermissionStatus.Granted)
            {
                await DisplayHelper.DisplayAlert("Para continuar activá el permiso de acceso a la cámara.");
                return;
            }

            // IsBusy is raised only after permission is granted. The finally block lowers it on
            // every path.
            IsBusy = true;

            bool cargarDocumentoAdicional = await SubirDocumento(ModoSubidaDocumento.Camara);

            // False means the picker was cancelled or the user gave up with no pages, so nothing
            // is sent and the page stays open.
            if (!cargarDocumentoAdicional)
            {
                return;
            }

            await EnviarDocumentos();

            // Runs whenever EnviarDocumentos returns without throwing, including when the server
            // reports a failure, because that method shows its own alert and returns normally.
            await Navegacion.VolverAtras();
        }
        catch (Exception e)
        {
            // Any exception, including the empty-pages guard in EnviarDocumentos, ends here with a
            // generic alert and no navigation.
            await DisplayHelper.DisplayAlert("No fue posible agregar el documento.\nPor favor, intentá nuevamente.");
        }
        finally
        {
            // Discards pages from a cancelled or failed attempt, so a later command starts with an
            // empty list.
            paginasDocumento.Clear();
            IsBusy = false;
        }
    }

    [RelayCommand]
    private async Task AccederGaleria()
    {
        try
        {
            var resultadoPermisoGaleria = await PermisosHelper.SolicitarPermisoGaleria();

            if (resultadoPermisoGaleria != PermissionStatus.Granted)
            {
                await DisplayHelper.DisplayAlert("Para continuar debes tener el permiso de acceso al almacenamiento activado.");
                return;
            }

            IsBusy = true;

            bool cargarDocumentoAdicional = await SubirDocumento(ModoSubidaDocumento.Galeria);

            if (!cargarDocumentoAdicional)
            {
                return;
            }

            await EnviarDocumentos();

            await Navegacion.VolverAtras();
        }
        catch (Exception e)
        {
            await DisplayHelper.DisplayAlert("No fue posible agregar el documento.\nPor favor, intentá nuevamente.");
        }
        finally
        {
            paginasDocumento.Clear();
            IsBusy = false;
        }
    }

    [RelayCommand]
    private async Task AccederAlmacenamiento()
    {
        try
        {
            // Unlike the two media commands, this one uses FilePicker in SubirDocumento, so it is
            // the only path that can return pdf, doc or xls files.
            var resultadoPermisoAlmacenamiento = await PermisosHelper.SolicitarPermisoAlmacenamiento();

            if (resultadoPermisoAlmacenamiento != PermissionStatus.Granted)
            {
                await DisplayHelper.DisplayAlert("Para continuar debes tener el permiso de acceso al almacenamiento activado.");
                return;
            }

            IsBusy = true;

            bool cargarDocumentoAdicional = await SubirDocumento(ModoSubidaDocumento.Archivos);

            if (!cargarDocumentoAdicional)
            {
                return;
            }

            await EnviarDocumentos();

            await Navegacion.VolverAtras();

        }
        catch (Exception e)
        {
            await DisplayHelper.DisplayAlert("No fue posible agregar el documento.\nPor favor, intentá nuevamente.");
        }
        finally
        {
            paginasDocumento.Clear();
            IsBusy = false;
        }
    }

    /// <summary>
    /// jpg and png accept several pages. pdf, doc, docx, xls and xlsx are single-file documents.
    /// </summary>
    private void CargarFormatosSoportados()
    {
        formatosSoportados = new List<FormatoDocumentacion>();

        formatosSoportados.Add(new FormatoDocumentacion
        {
            Formato = "jpg",
            MultiplesPaginas = true,
        });

        formatosSoportados.Add(new FormatoDocumentacion
        {
            Formato = "png",
            MultiplesPaginas = true,
        });

        formatosSoportados.Add(new FormatoDocumentacion
        {
            Formato = "pdf",
            MultiplesPaginas = false,
        });

        formatosSoportados.Add(new FormatoDocumentacion
        {
            Formato = "doc",
            MultiplesPaginas = false,
        });

        formatosSoportados.Add(new FormatoDocumentacion
        {
            Formato = "docx",
            MultiplesPaginas = false,
        });

        formatosSoportados.Add(new FormatoDocumentacion
        {
            Formato = "xls",
            MultiplesPaginas = false,
        });

        formatosSoportados.Add(new FormatoDocumentacion
        {
            Formato = "xlsx",
            MultiplesPaginas = false,
        });
    }

    /// <summary>
    /// Gathers pages into paginasDocumento until the user finishes. Returns true when at least the
    /// last picked file was accepted, or the user gives up on an unsupported file after earlier
    /// pages, and false when the picker is cancelled (null result) or the user gives up with none.
    /// </summary>
    private async Task<bool> SubirDocumento(ModoSubidaDocumento modo)
    {
        FileResult? documento = null;
        FormatoDocumentacion? formatoSoportado = null;

        // Repeats the pick until one of the return statements ends the flow.
        while (true)
        {
            switch (modo)
            {
                case ModoSubidaDocumento.Camara:
                    documento = await MediaPicker.Default.CapturePhotoAsync();
                    break;

                case ModoSubidaDocumento.Galeria:
                    documento = await MediaPicker.Default.PickPhotoAsync();
                    break;

                case ModoSubidaDocumento.Archivos:
                    documento = await FilePicker.Default.PickAsync();
                    break;

                default:
                    throw new Exception("No se reconoce el modo de subida.");
            }

            // A null result means the user cancelled, and this returns false even if pages were
            // already added. Example: a jpg is added, the user taps "Agregar nueva página", then
            // cancels the camera; the method returns false and the caller's finally discards the
            // jpg.
            if (documento is null)
            {
                return false;
            }

            var extensionArchivo = ObtenerExtensionArchivo(documento);

            // The out argument overwrites formatoSoportado on every pass, leaving it null for an
            // unsupported extension.
            if (!EsDocumentoSoportado(extensionArchivo, out formatoSoportado))
            {
                var agregarNuevoDocumento = await DisplayHelper.DisplayAlert("Nuevo documento", "Este tipo de documento no está soportado. Selecciona otro documento.", "Agregar nuevo documento", "Finalizar");

                if (agregarNuevoDocumento)
                {
                    continue;
                }
            }

            // Reached for an unsupported file only after the user chose "Finalizar"; the lookup
            // left the format null, so nothing is added, and the flow ends sending the image pages
            // already in the list, or with false when there are none.
            if (formatoSoportado is null)
            {
                return paginasDocumento.Count > 0;
            }

            paginasDocumento.Add(documento);

            // Example: a png page offers another page, while a pdf returns true right after being
            // added. Formats can mix, so a jpg followed by a pdf yields two pages.
            if (formatoSoportado.MultiplesPaginas)
            {
                documento = null;
                formatoSoportado = null;

                // DisplayHelper's result is true for the first button, "Finalizar", so false loops
                // back for another pick.
                var finalizar = await DisplayHelper.DisplayAlert("Nuevo documento", "La página ha sido agregada.", "Finalizar", "Agregar nueva página");

                if (!finalizar)
                {
                    continue;
                }
            }

            return true;
        }
    }

    private async Task EnviarDocumentos()
    {
        // Throwing here lets the calling command's catch show the generic error alert.
        if (paginasDocumento is null || paginasDocumento.Count == 0)
        {
            throw new Exception("No hay páginas cargadas para enviar.");
        }

        // The document name is the file name of the first page, and Cuit is sent as an empty
        // string.
        PedidoSubirDocumentoDto pedido = new PedidoSubirDocumentoDto
        {
            Cuit = string.Empty,
            IdCategoriaDocumento = TipoReclamo.Id,
            Nombre = ObtenerNombreDocumento(paginasDocumento[0]),
            Paginas = new List<PaginaDocumentoDto>()
        };

        // Numbering is 1-based: three picked pages are sent as 1, 2 and 3. Each page carries its
        // own extension and is read fully into memory before base64 encoding.
        int numeroPagina = 0;

        foreach (var documento in paginasDocumento)
        {
            numeroPagina++;

            pedido.Paginas.Add(new PaginaDocumentoDto
            {
                Formato = ObtenerExtensionArchivo(documento),
                NumeroPagina = numeroPagina,
                Data = Convert.ToBase64String(await LeerDocumento(documento))
            });
        }

        var respuesta = await documentacionService.SubirDocumento(pedido);

        // Busy state and pages are reset before the result alert. The command's finally block
        // repeats both.
        IsBusy = false;
        paginasDocumento.Clear();

        if (respuesta.ResultadoOk)
        {
            // Only a successful response records the returned id through DocumentosReclamoHelper.
            DocumentosReclamoHelper.AgregarDocumento(respuesta.IdDocumentacion);

            await DisplayHelper.DisplayAlert("Documentación agregada", "El documento ha sido agregado.");
        }
        else
        {
            await DisplayHelper.DisplayAlert("No fue posible agregar el documento.\nPor favor, intentá nuevamente.");
        }
    }

    /// <summary>
    /// Copies the whole file into memory with a synchronous copy once the stream is open, so large
    /// files cost their full size in RAM.
    /// </summary>
    private async Task<byte[]> LeerDocumento(FileResult documento)
    {
        using (MemoryStream ms = new MemoryStream())
        {
            using (var inputStream = await documento.OpenReadAsync())
            {
                inputStream.CopyTo(ms);

                return ms.ToArray();
            }
        }
    }

    private bool EsDocumentoSoportado(string extension, out FormatoDocumentacion? formato)
    {
        // Takes the first format equal to the extension, ignoring case under the current culture,
        // so "JPG" matches "jpg".
        formato = formatosSoportados.FirstOrDefault(f => f.Formato.Equals(extension, StringComparison.CurrentCultureIgnoreCase));

        return formato is not null;
    }

    private string ObtenerNombreDocumento(FileResult archivo)
    {
        return archivo.FileName;
    }

    private string ObtenerExtensionArchivo(FileResult archivo)
    {
        // Returns the text after the last dot, so "scan.page.PDF" gives "PDF". A name with no dot
        // returns the whole name, which is then usually rejected as unsupported.
        return archivo.FileName.Split('.').Last();
    }
}
