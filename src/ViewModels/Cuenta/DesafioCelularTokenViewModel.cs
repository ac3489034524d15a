using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Services.Pelvelix.AltaDesafio;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;
using TalsaVan.Mobile.App.Views.Cuenta;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TalsaVan.Mobile.App.ViewModels.Cuenta;


public partial class DesafioCelularTokenViewModel : AltaViewModel
{
    private readonly AltaDesafioService desafioService;
    private Timer timerReenvioSMS;
    private DateTime fechaSMSEnviado;
    private DateTime fechaReenvioHabilitado;
    private int reenviosSMS;
    /// <summary>
    /// Seconds the user must wait after each SMS before resending is offered; also the length of
    /// the countdown started in the constructor.
    /// </summary>
    private int tiempoEsperaReenvio = 60;
    private int maxIntentosValidacion = 3;
    /// <summary>
    /// Counts resends only, so the initial SMS plus up to three resends can be sent; once reached,
    /// the next expired countdown redirects to document verification.
    /// </summary>
    private int maxEnvioSMS = 3;

    [ObservableProperty]
    private string codigoPrimerDigito;

    [ObservableProperty]
    private string codigoSegundoDigito;

    [ObservableProperty]
    private string codigoTercerDigito;

    [ObservableProperty]
    private string mensajeError;

    [ObservableProperty]
    private string textoTiempoRestante;

    [ObservableProperty]
    private bool reenvioHabilitado;

    public DesafioCelularTokenViewModel(AltaDesafioService desafioService)
    {
        this.desafioService = desafioService;
        fechaSMSEnviado = DateTime.Now;
        fechaReenvioHabilitado = DateTime.Now.AddSeconds(tiempoEsperaReenvio);
        // One-shot timer: due time 0 and an infinite period fire a single callback, and the callback
        // rearms itself, so ticks never overlap.
        timerReenvioSMS = new Timer(new TimerCallback(this.TimerCallback));
        ReenvioHabilitado = false;
        TextoTiempoRestante = string.Empty;
        EncenderTimer();
    }

    [RelayCommand]
    private async Task ValidarCodigo()
    {
        var intentos = Alta.CelularIntentos;
        try
        {
            var codigoVerificacion = CuentaHelper.ArmarCodigo(CodigoPrimerDigito, CodigoSegundoDigito, CodigoTercerDigito);
            if (!EsCodigoActivacionValido(codigoVerificacion))
                return;

            IsBusy = true;


            PedidoAltaCelularTokenDto request = new PedidoAltaCelularTokenDto()
            {
                IdIdentificacion = Alta.IdIdentificacion,
                TokenSms = codigoVerificacion
            };

            var response = await desafioService.AltaCelularToken(request);
            Alta.CelularValidado = response.Valido;

            if (!response.Valido)
            {
                // Attempts are kept on Alta, so they carry over if the user leaves and returns to
                // this page within the same sign-up.
                Alta.CelularIntentos++;
                if (Alta.CelularIntentos >= maxIntentosValidacion)
                {
                    await RedirigirANroTramite();
                    return;
                }

                await DisplayHelper.DisplayAlert("El código de verificación es incorrecto.\nPor favor, intentá nuevamente.");
                return;
            }
            else
            {
                await Navegacion.IrAPagina<AltaProgresoPage>(Navegacion.ArmarParametros(Alta));
            }

        }
        catch (SinInternetException ex)
        {
            await DisplayHelper.DisplayAlert(ex);
        }
        catch (Exception)
        {
            // An unexpected failure is not counted against the user: the count is put back to what
            // it was before this attempt.
            Alta.CelularIntentos = intentos;
            await DisplayHelper.DisplayAlert("Ocurrió un problema al validar el código del celular. Intentá nuevamente más tarde.");
            await Navegacion.VolverAtras();
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand]
    private async Task ReenviarSMS()
    {
        try
        {
            // Once the limit is reached the command silently does nothing; the countdown expiry
            // takes over and redirects.
            if (reenviosSMS >= maxEnvioSMS)
                return;

            RespuestaAltaCelularDto respuestaAlta = await CuentaHelper.EnviarSMS(Alta, desafioService);
            if (!respuestaAlta.Enviado)
            {
                await DisplayHelper.DisplayAlert("Error", "Ocurrió un inconveniente al enviar código del celular.\nPor favor, intentá nuevamente más tarde.");
                return;
            }

            // The resend counter and countdown reset only after the service confirms the SMS was
            // sent, so failed sends do not use up resends.
            reenviosSMS++;
            fechaSMSEnviado = DateTime.Now;
            fechaReenvioHabilitado = DateTime.Now.AddSeconds(tiempoEsperaReenvio);
            ReenvioHabilitado = false;
            EncenderTimer();
        }
        catch (SinInternetException ex)
        {
            await DisplayHelper.DisplayAlert(ex);
        }
        catch (Exception)
        {
            await DisplayHelper.DisplayAlert("No se envió el SMS", "No fue posible enviar el SMS.\nPor favor, intentá nuevamente más tarde.");
        }
    }

    [RelayCommand]
    private async Task OtroMedio()
    {
        Alta.CelularValidado = false;
        await RedirigirANroTramite();
    }

    private async Task RedirigirANroTramite()
    {
        Alta.Estado = EstadoAlta.Dni;
        Alta.NroTramiteDniDisponible = true;
        Alta.EscaneoDniDisponible = true;
        await Navegacion.IrAAltaDesafio();
    }

    private bool EsCodigoActivacionValido(string codigoVerificacion)
    {
        MensajeError = string.Empty;
        // The three digits are joined first, so any empty box leaves fewer than 3 characters and
        // blocks the request before the service is called.
        if (codigoVerificacion.Length < 3)
        {
            MensajeError = "Completá todos los casilleros con el código de verificación";
            return false;
        }

        return true;
    }

    private void ActualizarTiempoRestante()
    {
        TimeSpan diferencia = fechaReenvioHabilitado - DateTime.Now;
        // Convert.ToInt32 rounds to the nearest second, e.g. 0.4 s left becomes 0 and ends the
        // countdown early.
        int tiempoRestante = Convert.ToInt32(diferencia.TotalSeconds);
        if (tiempoRestante <= 0)
        {
            TextoTiempoRestante = "00";
            ReenvioHabilitado = true;
            // Only while this page is shown: a countdown left running after the user moved on
            // does not redirect from a later page.
            if(reenviosSMS >= maxEnvioSMS && Shell.Current.CurrentPage?.BindingContext == this)
            {
                Alta.CelularValidado = false;

                // The timer callback runs off the UI thread, so navigation is marshalled to the
                // main thread.
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await RedirigirANroTramite();
                });
            }
            return;
        }

        // Right after (re)arming, rounding can give 60; capping at 59 keeps the display at two
        // digits.
        if (tiempoRestante >= 60)
            tiempoRestante = 59;

        TextoTiempoRestante = $"{tiempoRestante:00}";
    }

    private void EncenderTimer(int espera = 0)
    {
        // Fires after the wait with no period; each tick schedules the next by calling this again
        // with a one-second wait, so the countdown ticks once per second.
        timerReenvioSMS.Change(espera, Timeout.Infinite);
    }

    private void DetenerTimer()
    {
        timerReenvioSMS.Change(Timeout.Infinite, Timeout.Infinite);
    }

    private void TimerCallback(Object? o)
    {
        // Stopping first prevents a second callback while this one runs; once resend is enabled
        // the loop ends and is only restarted by a successful resend. It also ends once the code is
        // accepted, so an expired countdown cannot redirect from the next page.
        DetenerTimer();
        if (ReenvioHabilitado || Alta?.CelularValidado == true)
            return;

        ActualizarTiempoRestante();
        EncenderTimer(1000);
    }
}
