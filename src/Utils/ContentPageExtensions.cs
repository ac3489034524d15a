/*
 * Extension helpers for pages: a typed view of the binding context and a back-button title that
 * can be limited to one platform.
 */
namespace TalsaVan.Mobile.App.Utils
{
    public static class ContentPageExtensions
    {
        public static T GetBindingContextViewModel<T>(this ContentPage page)
        {
            // A BindingContext of another type throws InvalidCastException rather than returning a
            // default.
            return (T)page.BindingContext;
        }

        public static void SetBackButtonTitle(
            this ContentPage page,
            string title,
            DevicePlatform? specificPlatform = default)
        {
            // With no platform the title applies everywhere; with one, a mismatch returns early,
            // e.g. passing iOS while running on Android leaves the button unchanged.
            if (specificPlatform is not null and var platform
                && DeviceInfo.Platform != platform)
                return;

            Shell.SetBackButtonBehavior(page, new BackButtonBehavior { TextOverride = title });
        }
    }
}
