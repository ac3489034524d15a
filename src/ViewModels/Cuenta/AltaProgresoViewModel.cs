using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Models.Cuenta;
using TalsaVan.Mobile.App.Services.Dispositivo;
using TalsaVan.Mobile.App.Services.Pelvelix.AltaDesafio;
using TalsaVan.Mobile.App.Services.Pelvelix.Usuario;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;
using TalsaVan.Mobile.App.Views.Cuenta;

namespace TalsaVan.Mobile.App.ViewModels.Cuenta;

public partial class AltaProgresoViewModel : AltaViewModel
{
    private AltaDesafioService desafioService;
    private UsuarioService usuarioService;
    private DispositivoService dispositivoService;

    [ObservableProperty] private AltaProgreso progreso;
    [ObservableProperty] private string textoBotonFinal;
    [ObservableProperty] private bool descripcionClave;
    [ObservableProperty] private bool descripcionInforme;

    public AltaProgresoViewModel(AltaDesafioService desafioService, UsuarioService usuarioService,
        DispositivoService dispositivoService)
    {
        this.desafioService = desafioService;
        this.usuarioService = usuarioService;
        this.dispositivoService = dispositivoService;
        DescripcionClave = false;
        DescripcionInforme = false;
        AltaChanged += OnAltaChanged;
    }

    /// <summary>
    /// Se ejecuta cada vez que se setea un nuevo valor al objeto Alta.
    /// </summary>
    /// <param name="value">Nuevo Alta con sus datos ingresados.</param>
    private void OnAltaChanged(object? sender, Alta value)
    {
        // Recomputed on every Alta assignment, including the one made by Shell query parameters
        // when the page is entered.
        Progreso = CuentaHelper.CalcularProgreso(value);
        // Button text and descriptions are set only when final content shows; otherwise they keep
        // earlier values, which start false and null.
        if (Progreso.MostrarContenidoFinal)
        {
            // ExisteEnUR picks the ending: false leads to creating a password, true creates the
            // account and opens the report.
            TextoBotonFinal = !Alta.ExisteEnUR ? "CREAR CLAVE" : "VER MI INFORME";
            DescripcionClave = !Alta.ExisteEnUR;
            DescripcionInforme = Alta.ExisteEnUR;
        }
    }

    /// <summary>
    /// Le cambia el estado al Alta para indicar que fue DNI y
    /// arma los parámetros para pasarlos a la siguiente página.
    /// Va a la siguiente página AltaDesafioPage.
    /// </summary>
    [RelayCommand]
    private async Task RealizarDesafioDni()
    {
        // The state must be set before ArmarParametros so the challenge page receives the chosen
        // step.
        Alta.Estado = EstadoAlta.Dni;
        Navegacion.ArmarParametros(Alta);
        await Navegacion.IrAAltaDesafio();
    }

    /// <summary>
    /// Le cambia el estado al Alta para indicar que fue Cuestionario y
    /// arma los parámetros para pasarlos a la siguiente página.
    /// Va a la siguiente página AltaDesafioPage.
    /// </summary>
    [RelayCommand]
    private async Task RealizarDesafioCuestionario()
    {
        Alta.Estado = EstadoAlta.Cuestionario;
        Navegacion.ArmarParametros(Alta);
        await Navegacion.IrAAltaDesafio();
    }

    [RelayCommand]
    private async Task FinalizarAlta()
    {
        try
        {
            // Users not yet in UR only navigate; no account is created here, so IsBusy is never
            // raised on this path.
            if (!Alta.ExisteEnUR)
            {
                await Navegacion.IrAPagina<GeneracionClavePage>(Navegacion.ArmarParametros(Alta));
                return;
            }

            // IsBusy stays true across both account creation and navigation, and finally always
            // clears it, even on the early return.
            IsBusy = true;
            await CuentaHelper.CrearUsuario(Alta, usuarioService, dispositivoService);
            await Navegacion.IrAInforme();
        }
        catch (SinInternetException ex)
        {
            // SinInternetException gets its own alert; every other failure shows the generic retry
            // message.
            await DisplayHelper.DisplayAlert(ex);
        }
        catch (Exception)
        {
            await DisplayHelper.DisplayAlert("Ocurrió un inconveniente en la creación del usuario.\n" +
                                             "Por favor, intentá más tarde.");
        }
        finally
        {
            IsBusy = false;
        }
    }
}
