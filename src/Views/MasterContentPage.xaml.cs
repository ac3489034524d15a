/*
 * Base page offering a two-way IsBusy flag and a bindable TitleView that is passed on to the
 * page's Shell title view.
 */
using Microsoft.Maui.Controls;

namespace TalsaVan.Mobile.App.Views;

public partial class MasterContentPage : ContentPage
{
    public static readonly BindableProperty IsBusyProperty =
        BindableProperty.Create(nameof(IsBusy),
            typeof(bool),
            typeof(MasterContentPage), false, BindingMode.TwoWay);
    public bool IsBusy
    {
        get => (bool)GetValue(IsBusyProperty);
        set => SetValue(IsBusyProperty, value);
    }

    /// <summary>
    /// Bound values land here first, and the change callback then pushes them through the TitleView
    /// setter into Shell.
    /// </summary>
    public static readonly BindableProperty TitleViewProperty =
        BindableProperty.Create(nameof(TitleView),
            typeof(View),
            typeof(MasterContentPage), null, BindingMode.TwoWay, null, TitleViewPropertyChanged);
    public View TitleView
    {
        // Goes straight to Shell's attached value, so code that sets TitleView leaves this
        // property's stored value unchanged.
        get => Shell.GetTitleView(this);
        set => Shell.SetTitleView(this, value);
    }

    public MasterContentPage()
    {
        InitializeComponent();
    }

    static void TitleViewPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        => ((MasterContentPage)bindable).TitleView = (View)newValue;
}
