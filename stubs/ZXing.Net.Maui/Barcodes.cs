// Stand-in for the ZXing.Net.Maui package: no NuGet registry here serves it, so this holds only the
// types that DesafioEscaneoDniPage uses (BarcodeReaderOptions, BarcodeFormat, BarcodeDetectionEventArgs,
// BarcodeResult). Decoding itself is done by the served ZXing.Net package.
namespace ZXing.Net.Maui;

/// <summary>Formats to read. Each value is the same bit as in ZXing.Net's own BarcodeFormat, so a cast converts.</summary>
[Flags]
public enum BarcodeFormat
{
    Pdf417 = global::ZXing.BarcodeFormat.PDF_417,
}

public class BarcodeReaderOptions
{
    public BarcodeFormat Formats { get; set; }
    public bool AutoRotate { get; set; }
    public bool TryHarder { get; set; }
}

public class BarcodeResult
{
    public string Value { get; init; }
    public BarcodeFormat Format { get; init; }
}

public class BarcodeDetectionEventArgs(BarcodeResult[] results) : EventArgs
{
    public BarcodeResult[] Results { get; } = results;
}
