/*
 * Runs a timed multiple-choice questionnaire. IniciarCuestionario fetches the questions and the
 * per-question timeout, MostrarSiguientePregunta shows the question at indicePregunta and sets its
 * deadline, and the ResponderCuestionario command records the selected option only if that
 * deadline has not passed. The timer callback refreshes the countdown text each second. Once time
 * runs out, it clears and disables the options and enables the button so the user can move on.
 * Answers collect in respuestas as pairs of question number and option id; after the last question
 * EnviarCuestionario posts them, and the result stored on Alta decides the next page.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Models.Cuenta;
using TalsaVan.Mobile.App.Services.Pelvelix.AltaDesafio;
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;
using TalsaVan.Mobile.App.Views;
using TalsaVan.Mobile.App.Views.Cuenta;
using System.Collections.ObjectModel;

namespace TalsaVan.Mobile.App.ViewModels.Cuenta
{
    public partial class DesafioCuestionarioViewModel : AltaViewModel
    {
        private readonly AltaDesafioService desafioService;
        /// <summary>
        /// Pairs of question Numero and chosen IdOpcion, one per question answered in time; expired
        /// or unanswered questions add nothing.
        /// </summary>
        private readonly IList<Tuple<int, int>> respuestas;

        private int indicePregunta;
        private int timeOutPregunta;
        /// <summary>
        /// Deadline of the current question in local time; DateTime.MinValue until the first
        /// question is shown.
        /// </summary>
        private DateTime vencimiento;
        private bool timerEncendido;

        /// <summary>
        /// One-shot timer re-armed from its own callback, so callbacks never overlap; it fires on a
        /// thread-pool thread, and the callback goes on on the UI thread.
        /// </summary>
        private Timer timerPregunta;

        private readonly Color colorDefault;
        private readonly Color colorVencido;

        public bool CuestionarioCompleto { get; private set; }

        [ObservableProperty]
        private PreguntaCuestionario preguntaActual;

        public ObservableCollection<PreguntaCuestionario> Preguntas { get; private set; }

        [ObservableProperty]
        private bool cargarCuestionario;
        [ObservableProperty]
        private bool cargandoPregunta;
        [ObservableProperty]
        private bool botonHabilitado;

        [ObservableProperty]
        private string textoTiempoRestante;
        [ObservableProperty]
        private Color colorTextoTiempoRestante;

        public DesafioCuestionarioViewModel(AltaDesafioService desafioService) 
        {
            this.desafioService = desafioService;
            this.respuestas = new List<Tuple<int, int>>();

            this.indicePregunta = 0;
            this.vencimiento = DateTime.MinValue;
            this.timerEncendido = false;

            this.colorVencido = Colors.Red;
            this.colorDefault = App.GetColor("ColorTexto");

            this.Preguntas = new ObservableCollection<PreguntaCuestionario>();

            this.CargarCuestionario = true;
            this.BotonHabilitado = true;

            this.ColorTextoTiempoRestante = this.colorDefault;

            // The single-argument Timer constructor leaves the timer stopped, so no tick fires
            // until EncenderTimer calls Change.
            this.timerPregunta = new Timer(new TimerCallback(this.TimerPreguntaCallBack));
        }

        internal override async Task VolverAtras()
        {
            // When the previous page is DesafioNroTramiteDniPage, going back skips down to
            // LoginPage instead of taking the default back step.
            if (Navegacion.LastPage is DesafioNroTramiteDniPage)
            {
                await Navegacion.VolverHasta<LoginPage>();
                return;
            }

            await base.VolverAtras();
        }

        public async Task IniciarCuestionario()
        {
            try
            {
                this.IsBusy = true;

                var pedido = new PedidoCuestionarioDto()
                {
                    IdIdentificacion = this.Alta.IdIdentificacion
                };
                // Both lists are cleared only after this call returns, so if it throws, the
                // earlier questions and answers stay as they were.
                var respuesta = await this.desafioService.ObtenerCuestionario(pedido);

                this.respuestas.Clear();
                this.Preguntas.Clear();

                foreach (var pregunta in respuesta.Preguntas)
                {
                    this.Preguntas.Add(new PreguntaCuestionario(pregunta));
                }

                this.timeOutPregunta = respuesta.TimeOutPregunta;
                // Restarting at index 0 and raising CargandoPregunta make a retry begin from the
                // first question of the fresh list.
                this.indicePregunta = 0;
                this.CargandoPregunta = true;
            }
            catch (Exception ex)
            {
                await DisplayHelper.DisplayAlert("No fue posible obtener el cuestionario.\nPor favor, intentá nuevamente.");
            }
            finally
            {
                this.IsBusy = false;
                // CargarCuestionario is turned off on success and on failure alike.
                this.CargarCuestionario = false;
            }
        }

        public void MostrarSiguientePregunta()
        {
            this.PreguntaActual = this.ObtenerPregunta();
            this.PreguntaActual.Estado = EstadoPregunta.Respondiendo;

            // Each question gets the full timeout from the moment it is shown; with
            // TimeOutPregunta 30 the deadline is now plus 30 seconds.
            this.vencimiento = DateTime.Now.AddSeconds(this.timeOutPregunta);
            this.ActualizarTiempoRestante();

            // If the tick chain is still running, only the deadline moves, and the chain picks up
            // the new value on its next tick.
            if (!this.timerEncendido)
            {
                this.EncenderTimer();
            }
        }

        public async Task EnviarCuestionario()
        {
            var pedido = new PedidoAltaCuestionarioDto()
            {
                IdIdentificacion = this.Alta.IdIdentificacion,
                Respuestas = new List<RespuestaDto>()
            };

            // Each recorded pair becomes one RespuestaDto, in the order the questions were
            // answered.
            foreach (var item in this.respuestas)
            {
                pedido.Respuestas.Add(new RespuestaDto()
                {
                    IdPregunta = item.Item1,
                    IdOpcion = item.Item2
                });
            }

            var respuesta = await this.desafioService.AltaCuestionario(pedido);

            this.Alta.CuestionarioAprobado = respuesta.Valido;
            this.Alta.CuestionarioDisponible = respuesta.PuedeRepetir;
            // The sent answers are kept on Alta along with the pass flag and whether the
            // questionnaire may be repeated.
            this.Alta.RespuestasCuestionario = pedido.Respuestas;
        }

        [RelayCommand]
        private async Task ResponderCuestionario()
        {
            try
            {
                // The button stays disabled until SeleccionarRespuesta or a timeout enables it
                // again, which blocks a second press on the same question.
                this.BotonHabilitado = false;
                this.DetenerTimer();
                this.TextoTiempoRestante = string.Empty;

                // The deadline is checked at the moment of pressing, so a selection made before it
                // counts even if the timer tick has not yet run; after it, nothing is recorded.
                if (DateTime.Now < this.vencimiento)
                {
                    var opcionSeleccionada = this.PreguntaActual.Opciones.FirstOrDefault(o => o.Seleccionada);

                    if (opcionSeleccionada != null)
                    {
                        this.respuestas.Add(new Tuple<int, int>(this.PreguntaActual.Numero, opcionSeleccionada.IdOpcion));
                        this.PreguntaActual.Estado = EstadoPregunta.Respondida;
                    }
                }

                // With three questions, indices 0 and 1 advance and index 2 falls through to
                // sending; an empty list also falls through at once.
                if (this.HayMasPregunta())
                {
                    this.indicePregunta++;
                    // Raises the same flag IniciarCuestionario sets, now for the advanced index,
                    // and returns before the send step.
                    this.CargandoPregunta = true;
                    return;
                }

                // Marked complete before the send, so it stays true even if EnviarCuestionario
                // throws.
                this.CuestionarioCompleto = true;
                this.IsBusy = true;
                await this.EnviarCuestionario();

                // A failed questionnaire that can be retried goes to the not-valid page with
                // CargarCuestionario on for a new load. One with no retry and no DNI option goes
                // to customer care. Any other failure, and a pass (which sets Estado to
                // Finalizado), goes to the progress page.
                if (!this.Alta.CuestionarioAprobado)
                {
                    if (this.Alta.PuedeRealizarCuestionario)
                    {
                        this.CargarCuestionario = true;
                        await Navegacion.IrAIdentidadNoValida();
                        return;
                    }
                    else if (!this.Alta.PuedeRealizarDni)
                    {
                        await Navegacion.IrAPagina<AtencionAlClientePage>();
                        return;
                    }
                }
                else
                {
                    this.Alta.Estado = EstadoAlta.Finalizado;
                }

                await Navegacion.IrAAltaProgreso();
            }
            catch (SinInternetException ex)
            {
                await DisplayHelper.DisplayAlert(ex);
            }
            catch (Exception ex)
            {
                await DisplayHelper.DisplayAlert("No fue posible procesar la solicitud.\nPor favor, intentá más tarde.");
            }
            finally
            {
                // Also runs on the early return for the next question, clearing IsBusy, which that
                // path never set.
                this.IsBusy = false;
            }
        }

        [RelayCommand]
        private void SeleccionarRespuesta(OpcionRespuesta opcion)
        {
            // Clearing every option first keeps at most one selected, which the FirstOrDefault in
            // ResponderCuestionario relies on.
            foreach (var o in this.PreguntaActual.Opciones)
                o.Seleccionada = false;

            opcion.Seleccionada = true;
            this.BotonHabilitado = true;
        }

        private PreguntaCuestionario ObtenerPregunta()
        {
            return this.Preguntas[this.indicePregunta];
        }

        private bool HayMasPregunta()
        {
            return this.indicePregunta < this.Preguntas.Count - 1;
        }

        private void EncenderTimer(int espera = 0)
        {
            // Due time 0 fires at once; an infinite period makes it one-shot, so the callback re-arms
            // it a second later.
            this.timerPregunta.Change(espera, Timeout.Infinite);
            this.timerEncendido = true;
        }

        private void DetenerTimer()
        {
            this.timerPregunta.Change(Timeout.Infinite, Timeout.Infinite);
            this.timerEncendido = false;
        }

        private void ActualizarTiempoRestante()
        {
            var diferencia = this.vencimiento - DateTime.Now;
            // Convert.ToInt32 rounds to the nearest whole second, ties to even. For example, 4.6 s
            // shows "Restan 5 segundos", 1.4 s shows "Resta 1 segundo", and 0.4 s already rounds
            // to 0 and shows the time-limit text.
            var segundos = Convert.ToInt32(diferencia.TotalSeconds);

            if (segundos <= 0)
            {
                this.ColorTextoTiempoRestante = this.colorVencido;
                this.TextoTiempoRestante = "Tiempo límite superado";
            }
            else
            {
                this.ColorTextoTiempoRestante = this.colorDefault;
                this.TextoTiempoRestante = segundos > 1
                    ? $"Restan {segundos} segundos"
                    : $"Resta {segundos} segundo";
            }
        }

        /// <summary>
        /// Ticks once a second, each callback re-arming the timer once more until the deadline
        /// passes. Each tick runs on the UI thread, where an answer stops the timer, so a tick that
        /// comes after the stop does nothing.
        /// </summary>
        private void TimerPreguntaCallBack(object o)
        {
            if (!MainThread.IsMainThread)
            {
                MainThread.BeginInvokeOnMainThread(() => this.TimerPreguntaCallBack(o));
                return;
            }

            if (!this.timerEncendido)
                return;

            // Stopping first clears timerEncendido; the re-arm below sets it again only while the
            // deadline is still ahead.
            this.DetenerTimer();
            this.ActualizarTiempoRestante();

            if (DateTime.Now < this.vencimiento)
            {
                this.EncenderTimer(1000);
                return;
            }

            // Time is up: the options are emptied and locked, and the button is enabled, so
            // pressing it moves on with no answer recorded for this question.
            foreach (var opcion in this.PreguntaActual.Opciones)
            {
                opcion.Seleccionada = false;
                opcion.Habilitada = false;
            }

            this.BotonHabilitado = true;
        }
    }
}
