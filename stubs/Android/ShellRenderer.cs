// Stand-in for MAUI's Android Shell renderer (ShellRenderer, IShellContext and the bottom bar's appearance
// tracker), which TabbarBadgeRenderer derives from, used because MAUI's plain net10.0 assemblies lack it.
// ShellRenderer is a handler for Shell, so AddHandler<Shell, TabbarBadgeRenderer>() works as written: the
// phone gives the Shell its handler with shell.ToHandler(mauiContext) (or sets shell.Handler).
// As on Android, the Shell's current ShellItem gets a BottomNavigationView (BottomView), one tab per
// section, and a tracker from CreateBottomNavViewAppearanceTracker, which gets SetAppearance with the
// Shell's appearance. When the current ShellItem changes, the old tracker is disposed and a new bar made.
// A tab bar is shown when ((IShellItemController)shell.CurrentItem).ShowTabs.

using System.ComponentModel;
using Google.Android.Material.BottomNavigation;
using Microsoft.Maui.Controls.Platform.Compatibility;
using Microsoft.Maui.Handlers;

namespace Microsoft.Maui.Controls.Handlers.Compatibility
{
    public class ShellRenderer : ViewHandler<Shell, object>, IShellContext, IAppearanceObserver
    {
        ShellItem shellItem;
        IShellBottomNavViewAppearanceTracker tracker;

        public ShellRenderer() : base(new PropertyMapper<Shell, ShellRenderer>())
        {
        }

        Shell IShellContext.Shell => VirtualView;

        /// <summary>
        /// The tab bar of the Shell's current ShellItem; a tab's item id is its position among the
        /// item's sections, and its label the section's Title or, for a tab with only an icon, its Route.
        /// </summary>
        public BottomNavigationView BottomView { get; private set; }

        protected virtual IShellBottomNavViewAppearanceTracker CreateBottomNavViewAppearanceTracker(ShellItem shellItem) =>
            new ShellBottomNavViewAppearanceTracker(this, shellItem);

        protected override object CreatePlatformView() => new object();

        protected override void ConnectHandler(object platformView)
        {
            base.ConnectHandler(platformView);
            VirtualView.PropertyChanged += OnShellPropertyChanged;
            CrearBarra();
        }

        protected override void DisconnectHandler(object platformView)
        {
            VirtualView.PropertyChanged -= OnShellPropertyChanged;
            QuitarBarra();
            base.DisconnectHandler(platformView);
        }

        void OnShellPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Shell.CurrentItemProperty.PropertyName && VirtualView.CurrentItem != shellItem)
            {
                QuitarBarra();
                CrearBarra();
            }
        }

        void CrearBarra()
        {
            shellItem = VirtualView.CurrentItem;
            if (shellItem == null)
                return;

            var secciones = ((IShellItemController)shellItem).GetItems();
            BottomView = new BottomNavigationView(secciones.Select(s => string.IsNullOrEmpty(s.Title) ? s.Route : s.Title))
            {
                SelectedItemId = secciones.IndexOf(shellItem.CurrentItem)
            };
            BottomView.ItemSelected += OnItemSelected;
            shellItem.PropertyChanged += OnShellItemPropertyChanged;
            tracker = CreateBottomNavViewAppearanceTracker(shellItem);
            // The Shell gives the appearance now and again whenever it changes.
            ((IShellController)VirtualView).AddAppearanceObserver(this, shellItem);
        }

        void QuitarBarra()
        {
            if (shellItem == null)
                return;

            ((IShellController)VirtualView).RemoveAppearanceObserver(this);
            shellItem.PropertyChanged -= OnShellItemPropertyChanged;
            tracker.Dispose();
            shellItem = null;
            tracker = null;
            BottomView = null;
        }

        void IAppearanceObserver.OnAppearanceChanged(ShellAppearance appearance)
        {
            if (appearance == null)
                tracker.ResetAppearance(BottomView);
            else
                tracker.SetAppearance(BottomView, appearance);
        }

        // A tap on another tab proposes its section, as Android's ShellItemRenderer does.
        void OnItemSelected(object sender, int itemId) =>
            ((IShellItemController)shellItem).ProposeSection(((IShellItemController)shellItem).GetItems()[itemId], true);

        void OnShellItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ShellItem.CurrentItemProperty.PropertyName)
                BottomView.SelectedItemId = ((IShellItemController)shellItem).GetItems().IndexOf(shellItem.CurrentItem);
        }
    }
}

namespace Microsoft.Maui.Controls.Platform.Compatibility
{
    public interface IShellContext
    {
        Shell Shell { get; }
    }

    public interface IShellBottomNavViewAppearanceTracker : IDisposable
    {
        void ResetAppearance(BottomNavigationView bottomView);

        void SetAppearance(BottomNavigationView bottomView, IShellAppearanceElement appearance);
    }

    // Android's tracker colours the bar; here the bar has no colours, so it only keeps its place.
    public class ShellBottomNavViewAppearanceTracker : IShellBottomNavViewAppearanceTracker
    {
        public ShellBottomNavViewAppearanceTracker(IShellContext shellContext, ShellItem shellItem)
        {
        }

        public virtual void ResetAppearance(BottomNavigationView bottomView)
        {
        }

        public virtual void SetAppearance(BottomNavigationView bottomView, IShellAppearanceElement appearance)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
