/*
 * Drives one timed question of the password-recovery questionnaire. Shell navigation sets
 * ConsultaVid, and its change handler unpacks the recovery data, the question and its timeout in
 * seconds. Iniciar must run after that, because it computes the deadline from that timeout. A
 * self-rearming timer refreshes the countdown once a second and, at the deadline, clears and
 * disables every option. ResponderPregunta sends the chosen option to UsuarioService; a valid
 * questionnaire leads to the token step under a newly generated query, and an invalid one leads to
 * the result page marked unsuccessful.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Models.Cuenta;
using TalsaVan.Mobile.App.Models.Vid;
using TalsaVan.Mobile.App.Services.Pelvelix.AltaDesafio;
using TalsaVan.Mobile.App.Services.Pelvelix.Usuario;
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;
using TalsaVan.Mobile.App.Views.Cuenta;

namespace TalsaVan.Mobile.App.ViewModels.Cuenta;

[QueryProperty(nameof(ConsultaVid), nameof(ConsultaVid))]

public partial class RecuperarClaveCuestionarioViewModel : RecuperarClaveViewModel
{
    UsuarioService usuarioService;
    /// <summary>
    /// One-shot System.Threading.Timer that re-arms itself each tick, so callbacks never overlap;
    /// it fires off the UI thread, and the callback goes on on the UI thread.
    /// </summary>
    Timer timerPregunta;
    DateTime vencimiento;

    Color colorDefault;
    Color colorVencido;

    /// <summary>
    /// Seconds allowed for the question, read from the "Timeout" entry; it stays 0 if that entry is
    /// absent, so the first tick already reports the time as over.
    /// </summary>
    int timeoutPregunta;
    /// <summary>
    /// True while a tick is scheduled; Iniciar checks it so repeated calls do not move the
    /// deadline.
    /// </summary>
    bool timerEncendido;

    [ObservableProperty]
    ConsultaVid consultaVid;

    [ObservableProperty]
    PreguntaCuestionario pregunta;

    [ObservableProperty]
    bool botonHabilitado;

    [ObservableProperty]
    string textoTiempoRestante;
    [ObservableProperty]
    Color colorTextoTiempoRestante;

    public RecuperarClaveCuestionarioViewModel(UsuarioService usuarioService)
    {
        this.usuarioService = usuarioService;

        this.colorVencido = Colors.Red;
        this.colorDefault = App.GetColor("ColorTexto");
        this.timerEncendido = false;
        BotonHabilitado = false;
        ColorTextoTiempoRestante = colorDefault;
        // The single-argument Timer constructor leaves due time and period infinite, so nothing
        // fires until EncenderTimer.
        timerPregunta = new Timer(TimerPreguntaCallBack);
    }

    public void Iniciar()
    {
        if (this.timerEncendido)
        {
            return;
        }

        this.vencimiento = DateTime.Now.AddSeconds(timeoutPregunta);
        EncenderTimer();
    }

    [RelayCommand]
    async Task ResponderPregunta()
    {
        try
        {
            BotonHabilitado = false;
            IsBusy = true;

            var respuestas = new List<RespuestaDto>();
            // SeleccionarRespuesta keeps at most one option selected; after the deadline all
            // options are cleared, so the list goes out empty and the service judges the
            // unanswered question.
            var opcionSeleccionada = Pregunta.Opciones.FirstOrDefault(o => o.Seleccionada);
            if (opcionSeleccionada != null)
            {
                respuestas.Add(new RespuestaDto() { IdPregunta = Pregunta.Numero, IdOpcion = opcionSeleccionada.IdOpcion });
            }

            var pedido = new PedidoValidarCuestionarioDto()
            {
                IdConsultaVid = ConsultaVid.IdConsultaVid,
                Respuestas = respuestas
            };

            var nuevaValidacionDesafio = await usuarioService.ValidarCuestionarioVid(pedido);
            // An invalid questionnaire is raised as ValidacionException so it reaches the handler
            // that marks Datos as failed and opens the result page.
            if (!nuevaValidacionDesafio.EsCuestionarioValido)
            {
                throw new ValidacionException("No se pudo validar el cuestionario");
            }

            // A new query is generated for the token step, and Datos travels with it under the
            // same "Datos" key that OnConsultaVidChanged reads.
            RespuestaConsultaVidDto consultaVidDto = await CuentaHelper.GenerarConsultaVidParaRecuperarClave(Datos, usuarioService);

            var consultaVidParaToken = new ConsultaVid();
            consultaVidParaToken.IdConsultaVid = consultaVidDto.IdConsultaVid;
            consultaVidParaToken.DatosAdicionales.Add("Datos", Datos);
            await Navegacion.IrAPagina<RecuperarClaveTokenPage>(Navegacion.ArmarParametros(consultaVidParaToken));
        }
        catch (ValidacionException e)
        {
            Datos.ResultadoExitoso = false;
            await Navegacion.IrAClaveResultado(Datos);
        }
        catch (SinInternetException e)
        {
            await DisplayHelper.DisplayAlert(e);
        }
        catch (Exception e)
        {
            // Messages starting with the SMS prefix keep their own text under an SMS title; any
            // other error gets a generic questionnaire message, and both cases then return to
            // login.
            string titulo = e.Message.StartsWith("No fue posible enviar el SMS.") ?
                    "No se envió el SMS" :
                    "Atención";
            await DisplayHelper.DisplayAlert(titulo, titulo.Equals("Atención") ? "No se pudo validar el cuestionario" : e.Message);
            await VolverALogin();
        }
        finally
        {
            // Runs after every outcome, including navigation away, so the button is not left
            // disabled.
            BotonHabilitado = true;
            IsBusy = false;
        }
    }

    [RelayCommand]
    void SeleccionarRespuesta(OpcionRespuesta opcion)
    {
        foreach (var o in Pregunta.Opciones)
        {
            o.Seleccionada = false;
        }

        opcion.Seleccionada = true;
        BotonHabilitado = true;
    }

    #region TIMER
    void EncenderTimer(int espera = 0)
    {
        // Due time 0 with infinite period fires the callback immediately and once; the callback
        // re-arms it with a one-second wait, so the label refreshes once a second.
        this.timerPregunta.Change(espera, Timeout.Infinite);
        this.timerEncendido = true;
    }

    void DetenerTimer()
    {
        timerPregunta.Change(Timeout.Infinite, Timeout.Infinite);
        this.timerEncendido = false;
    }

    void ActualizarTiempoRestante()
    {
        TimeSpan tiempoRestante = vencimiento - DateTime.Now;
        // Convert.ToInt32 rounds to the nearest second (half to even): 4.6 s left shows "Restan 5
        // segundos", 1.2 s shows "Resta 1 segundo", and 0.4 s already shows the expired text while
        // the next tick is still scheduled.
        int segundosRestantes = Convert.ToInt32(tiempoRestante.TotalSeconds);
        if (segundosRestantes <= 0)
        {
            ColorTextoTiempoRestante = colorVencido;
            TextoTiempoRestante = "Tiempo límite superado";
        }
        else
        {
            ColorTextoTiempoRestante = colorDefault;
            TextoTiempoRestante = segundosRestantes > 1 ?
                $"Restan {segundosRestantes} segundos" :
                $"Resta {segundosRestantes} segundo";
        }
    }

    void TimerPreguntaCallBack(object o)
    {
        // Each tick runs on the UI thread, so it never changes the options while the user picks one.
        if (!MainThread.IsMainThread)
        {
            MainThread.BeginInvokeOnMainThread(() => TimerPreguntaCallBack(o));
            return;
        }

        // Stopping before the refresh and re-arming afterwards schedules the next tick one second
        // after this one finished.
        DetenerTimer();

        ActualizarTiempoRestante();
        if (DateTime.Now < this.vencimiento)
        {
            EncenderTimer(1000);
        }
        else
        {
            // Past the deadline no option can be picked, yet the button is enabled so the user can
            // still submit, which sends an empty answer list.
            foreach (var opcion in this.Pregunta.Opciones)
            {
                opcion.Seleccionada = false;
                opcion.Habilitada = false;
            }

            BotonHabilitado = true;
        }
    }
    #endregion

    partial void OnConsultaVidChanged(ConsultaVid value)
    {
        // Each entry is optional, but an entry under a known key must hold the expected type or
        // the cast throws.
        if (value.DatosAdicionales.ContainsKey("Datos"))
        {
            this.Datos = (RecuperarClaveDatosDto)value.DatosAdicionales["Datos"];
        }
        if (value.DatosAdicionales.ContainsKey("Pregunta"))
        {
            this.Pregunta = new PreguntaCuestionario((PreguntaDto)value.DatosAdicionales["Pregunta"]);
        }
        if (value.DatosAdicionales.ContainsKey("Timeout"))
        {
            this.timeoutPregunta = Convert.ToInt32(value.DatosAdicionales["Timeout"]);
        }
    }
}
