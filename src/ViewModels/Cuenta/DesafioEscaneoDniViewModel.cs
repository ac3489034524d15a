using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Services.Pelvelix.AltaDesafio;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;
using TalsaVan.Mobile.App.Views;
using TalsaVan.Mobile.App.Views.Cuenta;
using Microsoft.Maui.ApplicationModel;

namespace TalsaVan.Mobile.App.ViewModels.Cuenta;

public class DesafioEscaneoDniViewModel : AltaViewModel
{
    private AltaDesafioService desafioService;
    private System.Threading.Timer timer;
    private DateTime tiempoLimite;

    public DesafioEscaneoDniViewModel(AltaDesafioService desafioService)
    {
        this.desafioService = desafioService;
        timer = new System.Threading.Timer(TimerCallback!);
    }

    public void Iniciar()
    {
        tiempoLimite = DateTime.Now.AddSeconds(60);
        EncenderTimer();
    }

    public async Task ValidarDni(string scanDatos)
    {
        try
        {
            var opcion = 0;
            object? ex = default;

            try
            {
                IsBusy = true;
                var pedido = CuentaHelper.ArmarPedidoValidacionDni(Alta, scanDatos);
                var respuesta = await desafioService.AltaValidarDni(pedido);

                Alta.EscaneoDniDisponible = false;
                if (!respuesta.Validado)
                {
                    if (respuesta.Bloqueado && Alta.CelularValidado)
                    {
                        Alta.NroTramiteDniDisponible = false;
                        Alta.CuestionarioDisponible = false;
                    }

                    if (!Alta.NroTramiteDniDisponible && !Alta.PuedeRealizarCuestionario && Alta.CelularValidado)
                        await Navegacion.IrAPagina<AtencionAlClientePage>();
                    else if (!Alta.NroTramiteDniDisponible)
                        await Navegacion.IrAIdentidadNoValida();
                    else
                        await Navegacion.VolverAtras();
                    return;
                }

                Alta.Estado = EstadoAlta.Finalizado;
                await Navegacion.IrAAltaProgreso();
            }
            catch (SinInternetException snEx)
            {
                ex = snEx;
                opcion = 1;
            }
            catch (IndexOutOfRangeException outEx)
            {
                ex = outEx;
                opcion = 2;
            }
            catch (Exception otEx)
            {
                ex = otEx;
                opcion = 3;
            }

            switch (opcion)
            {
                case 1: await DisplayHelper.DisplayAlert((SinInternetException)ex); break;
                case 2:
                    await DisplayHelper.DisplayAlert("Ocurrió un error al validar el DNI. Por favor, intenta por otro método");
                    await Navegacion.VolverAtras();
                    break;
                case 3:
#if DEBUG
                    await DisplayHelper.DisplayAlert((Exception)ex!);
#endif
                    await DisplayHelper.DisplayAlert("Ocurrió un error al validar el dni.\nPor favor intentalo más tarde.");
                    await Navegacion.VolverAtras();
                    break;
            }
        }
        finally
        {
            IsBusy = false;
        }
    }

    private void EncenderTimer(int espera = 0) => timer?.Change(espera, Timeout.Infinite);
    private void DetenerTimer() => timer?.Change(Timeout.Infinite, Timeout.Infinite);

    private void TimerCallback(object o)
    {
        try
        {
            DetenerTimer();
            if (IsBusy)
                return;

            if (DateTime.Now < tiempoLimite) EncenderTimer(1000);
            else if (Shell.Current.CurrentPage is DesafioEscaneoDniPage)
                MainThread.BeginInvokeOnMainThread(async () => await Navegacion.VolverAtras());
        }
        catch (Exception) { }
    }
}
