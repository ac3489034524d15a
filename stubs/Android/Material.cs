// Stand-in for the Material components BottomNavigationView and BadgeDrawable, which TabbarBadgeRenderer
// calls, used because the app is built for plain net10.0, without Android's Material library.
// ShellRenderer (ShellRenderer.cs) builds the BottomNavigationView for the Shell's current ShellItem. Its
// menu item ids are the tab positions. The phone's screen reads Menu, SelectedItemId and GetBadge(id)
// (Number, IsVisible) and calls Tocar(id) for a tap on a tab.

namespace Google.Android.Material.Badge
{
    public class BadgeDrawable : global::Android.Graphics.Drawables.Drawable
    {
        int number;

        // As Android, a negative number is kept as 0.
        public int Number
        {
            get => number;
            set => number = Math.Max(0, value);
        }

        public global::Android.Graphics.Color BackgroundColor { get; set; }

        public global::Android.Graphics.Color BadgeTextColor { get; set; }

        public void SetVisible(bool visible) => IsVisible = visible;
    }
}

namespace Google.Android.Material.BottomNavigation
{
    using Google.Android.Material.Badge;

    public class BottomNavigationView
    {
        readonly Dictionary<int, BadgeDrawable> badges = new();

        public BottomNavigationView(IEnumerable<string> menu) => Menu = menu.ToList();

        // The tabs' labels; a tab's item id is its position.
        public IReadOnlyList<string> Menu { get; }

        public int SelectedItemId { get; internal set; }

        public event EventHandler ItemReselected;

        public event EventHandler<int> ItemSelected;

        // As Android, a badge may be made for an id without a tab; it is then not shown.
        public BadgeDrawable GetOrCreateBadge(int menuItemId)
        {
            if (!badges.TryGetValue(menuItemId, out var badge))
                badges[menuItemId] = badge = new BadgeDrawable();
            return badge;
        }

        public BadgeDrawable GetBadge(int menuItemId) => badges.GetValueOrDefault(menuItemId);

        /// <summary>
        /// A tap on a tab: on the selected one it raises ItemReselected, on another ItemSelected.
        /// </summary>
        public void Tocar(int itemId)
        {
            if (itemId == SelectedItemId)
                ItemReselected?.Invoke(this, EventArgs.Empty);
            else
                ItemSelected?.Invoke(this, itemId);
        }
    }
}
