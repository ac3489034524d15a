/*
 * Replaces the Android Shell bottom-bar appearance tracker so two fixed tabs can show number
 * badges driven by BadgeManager events. On the first SetAppearance call the tracker creates hidden
 * badges for tab positions 2 and 3 and stores them in a dictionary keyed by ShellTemplate. In the
 * same call it hooks tab reselection and subscribes to BadgeManager's change and decrease events.
 * Each event maps its template to a tab position, ignores templates without one, and passes a
 * count to UpdateBadge, which either hides the badge or styles and shows it. Dispose removes the
 * BadgeManager subscriptions.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Google.Android.Material.BottomNavigation;
using Microsoft.Maui.Controls.Handlers.Compatibility;
using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Controls.Platform.Compatibility;
using Microsoft.Maui.Platform;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Utils;

namespace TalsaVan.Mobile.App.Controls
{
    /// <summary>
    /// Shell renderer whose only change is to hand each shell item the badge-aware bottom
    /// navigation tracker below.
    /// </summary>
    public class TabbarBadgeRenderer : ShellRenderer
    {
        protected override IShellBottomNavViewAppearanceTracker CreateBottomNavViewAppearanceTracker(ShellItem shellItem)
        {
            return new BadgeShellBottomNavViewAppearanceTracker(this, shellItem);
        }
    }

    internal class BadgeShellBottomNavViewAppearanceTracker : ShellBottomNavViewAppearanceTracker
    {
        private Google.Android.Material.Badge.BadgeDrawable badgeDrawable = null;
        /// <summary>
        /// Created and filled in the same first SetAppearance call that subscribes the handlers, so
        /// it is populated before any handler can run.
        /// </summary>
        private IDictionary<ShellTemplate, Google.Android.Material.Badge.BadgeDrawable> badgeCollection = null;
        private readonly IShellContext shellRenderer;
        private readonly ShellItem shellItem;
        private bool subscribedItemReselected;
        /// <summary>
        /// Cleared after the first SetAppearance, so badge creation and subscriptions happen once
        /// per tracker however often appearance is reapplied.
        /// </summary>
        private bool primeraEjecucion = true;

        public BadgeShellBottomNavViewAppearanceTracker(IShellContext shellContext, ShellItem shellItem) : base(shellContext, shellItem)
        {
            shellRenderer = shellContext;
            this.shellItem = shellItem;
        }

        public override void SetAppearance(BottomNavigationView bottomView, IShellAppearanceElement appearance)
        {
            // The base call applies the normal appearance on every call; everything after the
            // first-run check runs once.
            base.SetAppearance(bottomView, appearance);

            if (!primeraEjecucion) 
                return;

            primeraEjecucion = false;

            badgeCollection = new Dictionary<ShellTemplate, Google.Android.Material.Badge.BadgeDrawable>();

            //Localizador
            int tabIndex = this.GetTabIndex(ShellTemplate.Localizador);
            // GetOrCreateBadge takes a menu position, so index 2 puts the Localizador badge on the
            // third tab.
            var badge = bottomView.GetOrCreateBadge(tabIndex);
            // Badges start hidden until a positive count arrives through UpdateBadge.
            badge.SetVisible(false);
            if (badge is not null)
                badgeCollection.Add(ShellTemplate.Localizador, badge);

            //Notificaciones
            int tabNotificacionesIndex = this.GetTabIndex(ShellTemplate.Notificaciones);
            var badgeNotificaciones = bottomView.GetOrCreateBadge(tabNotificacionesIndex);
            badgeNotificaciones.SetVisible(false);
            if (badgeNotificaciones is not null)
                badgeCollection.Add(ShellTemplate.Notificaciones, badgeNotificaciones);

            if (!subscribedItemReselected)
            {
                // Reselecting the already selected tab proposes the item's current section again
                // through IShellItemController.
                bottomView.ItemReselected += ItemReselected;
                subscribedItemReselected = true;
            }

            // BadgeManager's events are static, so these handlers stay attached until Dispose
            // removes them.
            Utils.BadgeManager.BadgeValueChanged += OnBadgeValueChanged;
            Utils.BadgeManager.BadgeValueDecrease += OnBadgeValueDecrease;
        }

        private void ItemReselected(object sender, EventArgs e) =>
            ((IShellItemController)shellItem).ProposeSection(shellItem.CurrentItem, true);

        private void OnBadgeValueChanged(object sender, BadgeValueChangedEventArgs e)
        {
            // Templates without a tab, such as Main or Perfil, get -1 and are dropped, so the
            // lookup below only uses the two keys added in SetAppearance.
            if (GetTabIndex(e.Template) == -1) return;

            var badgeDrawable = badgeCollection[e.Template];
            UpdateBadge(badgeDrawable, e.Template, e.Value);
        }

        private void OnBadgeValueDecrease(object? sender, BadgeValueChangedEventArgs e)
        {
            if (GetTabIndex(e.Template) == -1) return;

            var badgeDrawable = badgeCollection[e.Template];
            // The event's value is not used here; the shown number drops by one, so 3 becomes 2
            // and 0 becomes -1, which UpdateBadge turns back into a hidden 0.
            UpdateBadge(badgeDrawable, e.Template, (badgeDrawable.Number - 1));
        }

        void UpdateBadge(Google.Android.Material.Badge.BadgeDrawable badge, ShellTemplate template, int value)
        {
            // Zero or negative values hide the badge and set its number to zero, so a later
            // decrease keeps it hidden; the old style stays.
            if (value <= 0)
            {
                badge.Number = 0;
                badge.SetVisible(false); return;
            }

            // The style is applied again on every positive update, before the number is set.
            SetStyle(template, badge);
            badge.Number = value;
            badge.SetVisible(true);
        }

        /// <summary>
        /// Fixed bottom-bar positions for the badged tabs; -1 tells the handlers that a template
        /// has no badge.
        /// </summary>
        int GetTabIndex(ShellTemplate template)
        {
            switch (template)
            {
                case ShellTemplate.Localizador:
                    return 2;
                case ShellTemplate.Notificaciones:
                    return 3;
            }

            return -1;
        }

        /// <summary>
        /// Colors are read from app resources by key; any other template leaves the badge's colors
        /// unchanged.
        /// </summary>
        void SetStyle(ShellTemplate template, Google.Android.Material.Badge.BadgeDrawable badge)
        {
            switch (template)
            {
                case ShellTemplate.Localizador:
                    badge.BackgroundColor = App.GetColor("ColorTabBadgeCreditos").ToPlatform();
                    badge.BadgeTextColor = Colors.White.ToPlatform();
                    break;
                case ShellTemplate.Notificaciones:
                    badge.BackgroundColor = App.GetColor("ColorTabBadgeNotificacion").ToPlatform();
                    badge.BadgeTextColor = Colors.White.ToPlatform();
                    break;
            }
        }

        /// <summary>
        /// Detaches the static BadgeManager events so they stop calling into this tracker once it
        /// is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            Utils.BadgeManager.BadgeValueChanged -= OnBadgeValueChanged;
            Utils.BadgeManager.BadgeValueDecrease -= OnBadgeValueDecrease;
        }
    }
}
