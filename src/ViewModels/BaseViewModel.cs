using CommunityToolkit.Mvvm.ComponentModel;

namespace TalsaVan.Mobile.App.ViewModels
{
    /// <summary>
    /// Base of every view model: the page title and the busy state that pages and buttons bind.
    /// </summary>
    public partial class BaseViewModel : ObservableObject
    {
        [ObservableProperty]
        private string title;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsNotBusy))]
        private bool isBusy;

        public bool IsNotBusy => !IsBusy;
    }
}
