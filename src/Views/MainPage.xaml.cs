/*
 * Fades btnContinuar in or out over 250 ms whenever the injected MainViewModel reports a change to
 * TerminosAceptados.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.ViewModels;

namespace TalsaVan.Mobile.App.Views;

public partial class MainPage : ContentPage
{
	public MainPage(MainViewModel vm)
	{
		InitializeComponent();
		// The handler looks up the view model again through the page's binding context, so it uses
		// the view model that is bound, not the sender.
		vm.PropertyChanged += Vm_PropertyChanged;
		BindingContext = vm;
	}

    private async void Vm_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        var mainViewModel = this.GetBindingContextViewModel<MainViewModel>(); 

        // Changes to any other property are ignored.
        if (e.PropertyName == nameof(MainViewModel.TerminosAceptados))
        {
            if (mainViewModel.TerminosAceptados)
            {
                await btnContinuar.FadeTo(1, 250);
            }
            else
            {
                await btnContinuar.FadeTo(0, 250);
            }
        }
    }
}
