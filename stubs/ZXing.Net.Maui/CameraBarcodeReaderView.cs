// Stand-in for the ZXing.Net.Maui package: no NuGet registry here serves it, so this holds only what
// MauiProgram.cs (UseBarcodeReader) and DesafioEscaneoDniPage use of CameraBarcodeReaderView.
//
// There is no camera here: the camera belongs to the phone. The phone hands the view one frame with
// RecibirCuadro(rutaPgm), an 8-bit grey PGM file (binary P5 or text P2). The view decodes it with
// ZXing.Net, honouring Options (Formats, TryHarder, AutoRotate), and, if IsDetecting, raises
// BarcodesDetected with every code it read (nothing is raised when it read none).
using ZXing.Common;

namespace ZXing.Net.Maui.Controls;

public static class AppHostBuilderExtensions
{
    /// <summary>No camera handler to register here, so the builder is returned as it is.</summary>
    public static MauiAppBuilder UseBarcodeReader(this MauiAppBuilder builder) => builder;
}

public class CameraBarcodeReaderView : View
{
    public BarcodeReaderOptions Options { get; set; } = new();
    public bool IsDetecting { get; set; } = true;
    public bool IsTorchOn { get; set; }

    public event EventHandler<BarcodeDetectionEventArgs> BarcodesDetected;

    /// <summary>A frame from the phone's camera: the path of an 8-bit grey PGM file (P5 or P2).</summary>
    public void RecibirCuadro(string rutaPgm)
    {
        var (gris, ancho, alto) = LeerPgm(File.ReadAllBytes(rutaPgm));

        var formatos = Enum.GetValues<global::ZXing.BarcodeFormat>()
            .Where(f => int.IsPow2((int)f) && Options.Formats.HasFlag((BarcodeFormat)f))
            .ToList();
        var lector = new BarcodeReaderGeneric
        {
            AutoRotate = Options.AutoRotate,
            Options = new DecodingOptions { PossibleFormats = formatos, TryHarder = Options.TryHarder },
        };

        var leidos = lector.DecodeMultiple(new RGBLuminanceSource(gris, ancho, alto, RGBLuminanceSource.BitmapFormat.Gray8));
        if (leidos == null || !IsDetecting)
            return;

        BarcodesDetected?.Invoke(this, new BarcodeDetectionEventArgs(
            leidos.Select(r => new BarcodeResult { Value = r.Text, Format = (BarcodeFormat)r.BarcodeFormat }).ToArray()));
    }

    /// <summary>Header: magic, width, height, maxval, separated by whitespace, with '#' comments. P5 then has one
    /// whitespace byte and a byte per pixel; P2 has the pixels as decimal numbers.</summary>
    static (byte[] gris, int ancho, int alto) LeerPgm(byte[] datos)
    {
        var pos = 0;
        string Token()
        {
            while (true)
            {
                while (char.IsWhiteSpace((char)datos[pos])) pos++;
                if (datos[pos] != '#') break;
                while (datos[pos] != '\n') pos++;
            }
            var inicio = pos;
            while (pos < datos.Length && !char.IsWhiteSpace((char)datos[pos])) pos++;
            return System.Text.Encoding.ASCII.GetString(datos, inicio, pos - inicio);
        }

        var magico = Token();
        if (magico != "P5" && magico != "P2")
            throw new FormatException($"Not an 8-bit grey PGM (P5 or P2): '{magico}'.");
        int ancho = int.Parse(Token()), alto = int.Parse(Token());
        Token(); // maxval
        var gris = magico == "P5"
            ? datos.AsSpan(pos + 1, ancho * alto).ToArray()
            : Enumerable.Range(0, ancho * alto).Select(_ => byte.Parse(Token())).ToArray();
        return (gris, ancho, alto);
    }
}
