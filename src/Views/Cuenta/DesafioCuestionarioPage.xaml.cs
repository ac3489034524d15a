/*
 * Shows a questionnaire bound to its view model: it starts the questionnaire on appearing when the
 * view model asks for it, submits it on disappearing unless it is complete, and fades the question
 * panel around each question change.
 */
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.ViewModels.Cuenta;

namespace TalsaVan.Mobile.App.Views.Cuenta;

public partial class DesafioCuestionarioPage : MasterContentPage
{
    public DesafioCuestionarioPage(DesafioCuestionarioViewModel vm)
    {
        InitializeComponent();

        vm.PropertyChanged += Vm_PropertyChanged;

        BindingContext = vm;

        // Starts with the button disabled; it is disabled again after each question change.
        vm.BotonHabilitado = false;
    }

    protected override void OnAppearing()
    {
        var vm = this.GetBindingContextViewModel<DesafioCuestionarioViewModel>();

        if (!vm.CargarCuestionario)
        {
            return;
        }

        vm.IniciarCuestionario().GetAwaiter();
    }

    protected override async void OnDisappearing()
    {
        var vm = this.GetBindingContextViewModel<DesafioCuestionarioViewModel>();

        try
        {
            // The finally block still sets IsBusy to false on this early return.
            if (vm.CuestionarioCompleto)
            {
                return;
            }

            vm.IsBusy = true;

            await vm.EnviarCuestionario();
        }
        catch
        {
        }
        finally
        {
            vm.IsBusy = false;
        }

        base.OnDisappearing();
    }

    private async void Vm_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        var vm = this.GetBindingContextViewModel<DesafioCuestionarioViewModel>();

        if (e.PropertyName == nameof(vm.CargandoPregunta))
        {
            if (vm.CargandoPregunta)
            {
                // Fades out over 250 ms, swaps in the next question, then clears the flag;
                // clearing it raises this handler again, which fades the panel back in.
                await stackPregunta.FadeTo(0, 250);
                vm.MostrarSiguientePregunta();
                vm.CargandoPregunta = false;
                vm.BotonHabilitado = false;
            }
            else
            {
                await stackPregunta.FadeTo(1, 250);
            }
        }
    }
}
