using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Models.Menu;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;
using TalsaVan.Mobile.App.Services.Pelvelix.Usuario;
using TalsaVan.Mobile.App.Services.Dispositivo;
using TalsaVan.Mobile.App.Views.Perfil;
using TalsaVan.Mobile.App.Views.Ajustes;
using TalsaVan.Mobile.App.Services.Pelvelix.Ajustes;
using TalsaVan.Mobile.App.Views.Reclamos;
using MenuItem = TalsaVan.Mobile.App.Models.Menu.MenuItem;

namespace TalsaVan.Mobile.App.ViewModels.Menu;

public partial class MenuViewModel : BaseViewModel
{
    private readonly UsuarioService usuarioService;
    private readonly AjusteService  ajusteService;
    private readonly DispositivoService dispositivoService;

    [ObservableProperty]
    private string creditos;

    public ObservableCollection<MenuItem> Items { get; private set; }

    public MenuViewModel(UsuarioService usuarioService, AjusteService ajusteService, DispositivoService dispositivoService)
    {
        this.usuarioService = usuarioService;
        this.ajusteService  = ajusteService;
        this.dispositivoService = dispositivoService;
        // The menu is built once, and its order here is the order shown.
        CargarMenu();
    }

    public void Actualizar()
    {
        // Credits are re-read from the session on each call, so they reflect the latest balance
        // when the menu is shown.
        Creditos = LocalizadorHelper.FormatearCreditos(App.Sesion.Creditos, true);
    }

    [RelayCommand]
    private async Task MenuSeleccionado(MenuItem item)
    {
        try
        {
            // Options without a case do nothing. Errors from any option surface here as alerts,
            // and finally clears IsBusy, which CerrarSesion and VerAjustes set.
            switch (item.Opcion)
            {
                case OpcionMenu.CerrarSesion: await CerrarSesion(); break;
                case OpcionMenu.CambiarClave: await CambiarClave(); break;
                case OpcionMenu.Ajustes: await VerAjustes(); break;
                case OpcionMenu.MiCuenta: await VerMiCuenta(); break;
                case OpcionMenu.Reclamos: await EnviarReclamo(); break;
            }
        }
        catch (SinInternetException e)
        {
            await DisplayHelper.DisplayAlert(e);
        }
        catch (Exception)
        {
            await DisplayHelper.DisplayAlert("Ocurrió un inconveniente en la operación.\nPor favor, intenta más tarde.");
        }
        finally
        {
            IsBusy = false;
        }
    }
    
    private void CargarMenu()
    {
        Items = new ObservableCollection<MenuItem>();

        Items.Add(new MenuItem { Title = "Mi Cuenta", IconSource = "ico_menu_micuenta", Opcion = OpcionMenu.MiCuenta });
        Items.Add(new MenuItem { Title = "Cambiar Clave", IconSource = "ico_menu_cambiarclave", Opcion = OpcionMenu.CambiarClave });
        Items.Add(new MenuItem { Title = "Ajustes", IconSource = "ico_menu_ajustes", Opcion = OpcionMenu.Ajustes });
        Items.Add(new MenuItem { Title = "Reclamos", IconSource = "ico_menu_mesadeayuda", Opcion = OpcionMenu.Reclamos });
        Items.Add(new MenuItem { Title = "Cerrar Sesión", IconSource = "ico_menu_cerrarsesion", Opcion = OpcionMenu.CerrarSesion });

    }

    private async Task CerrarSesion()
    {
        // True only when the user presses "Cerrar Sesión". Cancelling leaves the session
        // untouched.
        var respuesta = await DisplayHelper.DisplayAlert("Atención", "¿Estas seguro que querés cerrar sesión?", "Cerrar Sesión", "Cancelar");

        if (!respuesta)
        {
            return;
        }

        IsBusy = true;

        var pedido = new PedidoCerrarSesionDto
        {
            Uuid = dispositivoService.Uuid
        };

        // The server logout for this device must succeed before local data is cleared. If it
        // throws, the session data stays and the outer handler shows an alert.
        await usuarioService.CerrarSesion(pedido);
        App.Sesion.LimpiarDatos();
        // Navigates to login first, then clears the user's navigation stacks.
        await Navegacion.IrALogin();
        await Navegacion.LimpiarUsuarioNavegaciones();
    }
    
    private async Task CambiarClave()
    {
        await Navegacion.IrAPagina<CambiarClavePage>();
    }
    
    private async Task VerAjustes()
    {
        try
        {
            IsBusy = true;
            // Settings are fetched per device, by its Uuid.
            var pedido = new PedidoObtenerAjustesDto { Uuid = dispositivoService.Uuid };
            
            var respuesta = await ajusteService.ObtenerAjustes(pedido);

            // The key is the parameter name the settings page receives, and the value comes from
            // the server's response.
            var parametros = new Dictionary<string, object> { { "RecibeNotificaciones", respuesta.RecibeNotificaciones } };

            await Navegacion.IrAPagina<AjustesPage>(parametros);
        }
        catch (SinInternetException e)
        {
            await DisplayHelper.DisplayAlert(e);
        }
        catch (Exception)
        {
            // Any other failure goes on to MenuSeleccionado, which shows its alert.
            throw;
        }
        finally
        {
            IsBusy = false;
        }
    }

    private async Task VerMiCuenta()
    {
        await Navegacion.IrAPagina<MiCuentaPage>();
    }

    private async Task EnviarReclamo()
    {
        await Navegacion.IrAPagina<ReclamosPage>();
    }
}
