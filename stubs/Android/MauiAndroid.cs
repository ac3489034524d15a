// Stand-in for the Android-only members of MAUI that PdfService and TabbarBadgeRenderer call
// (Platform.CurrentActivity, Color.ToPlatform()), used because MAUI's plain net10.0 assemblies lack them.

namespace Microsoft.Maui.ApplicationModel
{
    public static class PlatformActivityExtensions
    {
        // A C# 14 static extension member: MAUI's net10.0 Platform class has no CurrentActivity.
        extension(Platform)
        {
            public static global::Android.App.Activity CurrentActivity => global::Android.App.Activity.Actual;
        }
    }
}

namespace Microsoft.Maui.Platform
{
    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToPlatform(this Microsoft.Maui.Graphics.Color color)
        {
            color.ToRgba(out var r, out var g, out var b, out var a);
            return new global::Android.Graphics.Color(r, g, b, a);
        }
    }
}
