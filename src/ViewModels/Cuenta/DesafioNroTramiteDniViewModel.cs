/*
 * Handles the sign-up step where the user proves identity with the DNI procedure number or falls
 * back to scanning the DNI. The constructor subscribes to the inherited AltaChanged event, so each
 * new Alta sets the step title, step colors and phone flag, then refreshes which explanation is
 * shown. The number command first redirects to the questionnaire or to scanning when the number
 * attempt is not possible. Otherwise it checks the input, calls the service, marks the attempt as
 * used and navigates by the result and the options left. Scanning always asks for camera
 * permission before navigating.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Models.Cuenta;
using TalsaVan.Mobile.App.Services.Pelvelix.AltaDesafio;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;
using TalsaVan.Mobile.App.Views;
using TalsaVan.Mobile.App.Views.Cuenta;

namespace TalsaVan.Mobile.App.ViewModels.Cuenta
{
    public partial class DesafioNroTramiteDniViewModel : AltaViewModel
    {
        AltaDesafioService desafioService;

        [ObservableProperty]
        string tituloDesafio;

        [ObservableProperty]
        Color colorSegundoPaso;

        [ObservableProperty]
        Color colorTercerPaso;

        [ObservableProperty]
        bool mostrarMensajeError;

        [ObservableProperty]
        bool mostrarAyuda;

        /// <summary>
        /// Mirrors the negation of Alta.CelularValidado and is set only in OnAltaChanged.
        /// </summary>
        [ObservableProperty]
        public bool celularNoValidado;

        [ObservableProperty]
        bool explicacionAmbosDesafios;

        [ObservableProperty]
        bool explicacionNroTramite;

        [ObservableProperty]
        bool explicacionEscaneo;

        [ObservableProperty]
        bool explicacionDesafioSuperado;

        public DesafioNroTramiteDniViewModel(AltaDesafioService desafioService)
        {
            this.desafioService = desafioService;
            MostrarAyuda = false;

            ExplicacionNroTramite = false;
            ExplicacionDesafioSuperado = false;

            // Until the base raises AltaChanged, title, colors and explanation flags keep their
            // initial values.
            AltaChanged += OnAltaChanged;
        }


        /// <summary>
        /// Clears all four explanation flags, then sets just one; the first failing check wins.
        /// Example: DNI allowed, scan available, number not available gives only
        /// ExplicacionEscaneo.
        /// </summary>
        public void ActualizarVista()
        {
            ExplicacionDesafioSuperado = false;
            ExplicacionAmbosDesafios = false;
            ExplicacionNroTramite = false;
            ExplicacionEscaneo = false;

            if (!Alta.PuedeRealizarDni)
            {
                ExplicacionDesafioSuperado = true;
                return;
            }

            if (!Alta.EscaneoDniDisponible)
            {
                ExplicacionNroTramite = true;
                return;
            }

            if (!Alta.NroTramiteDniDisponible)
            {
                ExplicacionEscaneo = true;
                return;
            }

            ExplicacionAmbosDesafios = true;
        }

        private void OnAltaChanged(object sender, Alta value)
        {
            // With a validated phone the title reads "Paso 3", the second step is green and the
            // third yellow. Without one it reads "Paso 2", the second step is yellow and the third
            // light gray.
            TituloDesafio = $"Paso {(value.CelularValidado ? 3 : 2)}: NRO. DE TRÁMITE DNI";
            ColorSegundoPaso = value.CelularValidado ? App.GetColor("ColorVerde") : App.GetColor("ColorAmarillo");
            ColorTercerPaso = value.CelularValidado ? App.GetColor("ColorAmarillo") : App.GetColor("ColorGrisClaro");
            CelularNoValidado = !value.CelularValidado;
            ActualizarVista();
        }

        internal override async Task VolverAtras()
        {
            // Without a validated phone, going back returns to LoginPage instead of the previous
            // page.
            if (!Alta.CelularValidado)
            {
                await Navegacion.VolverHasta<LoginPage>();
                return;
            }

            await base.VolverAtras();
        }

        [RelayCommand]
        async Task IngresarNroTramite()
        {
            try
            {
                // The DNI challenge can no longer be done, so the state moves to the questionnaire
                // before entering the challenge flow.
                if (!Alta.PuedeRealizarDni)
                {
                    Alta.Estado = EstadoAlta.Cuestionario;
                    await Navegacion.IrAAltaDesafio();
                    return;
                }

                // The number attempt is used up, so this button falls through to the scanning
                // path.
                if (!Alta.NroTramiteDniDisponible)
                {
                    await EscanearDni();
                    return;
                }

                if (!ValidarNroTramite())
                {
                    return;
                }

                IsBusy = true;
                var pedido = CuentaHelper.ArmarPedidoValidacionDni(Alta, "");
                var respuesta = await desafioService.AltaValidarDni(pedido);
                // The attempt counts as used whatever the result. If the service call throws, this
                // line is skipped and the flag keeps its value.
                Alta.NroTramiteDniDisponible = false;

                if (!respuesta.Validado)
                {
                    // With no questionnaire, no scan and a validated phone, only customer service
                    // remains.
                    if (!Alta.PuedeRealizarCuestionario && !Alta.EscaneoDniDisponible && Alta.CelularValidado)
                    {
                        await Navegacion.IrAPagina<AtencionAlClientePage>();
                        return;
                    }

                    if (!Alta.EscaneoDniDisponible)
                    {
                        await Navegacion.IrAIdentidadNoValida();
                        return;
                    }

                    // Scanning is still possible, so the page stays. Redrawn with the number
                    // attempt used, it shows the scan explanation.
                    ActualizarVista();
                    return;
                }

                Alta.Estado = EstadoAlta.Finalizado;
                await Navegacion.IrAAltaProgreso();
            }
            catch (SinInternetException ex)
            {
                // A connectivity error shows its own message; any other exception gets the generic
                // alert below.
                await DisplayHelper.DisplayAlert(ex);
            }
            catch (Exception ex)
            {
                await DisplayHelper.DisplayAlert("Ocurrió un error al validar el número de trámite del DNI.\nPor favor, intentá mas tarde.");
            }
            finally
            {
                // Clears busy on every exit, including early returns made before IsBusy was set.
                IsBusy = false;
            }
        }

        [RelayCommand]
        async Task RealizarEscaneo()
        {
            await EscanearDni();
        }

        [RelayCommand]
        void MostrarModal()
        {
            MostrarAyuda = true;
        }

        [RelayCommand]
        void OcultarModal()
        {
            MostrarAyuda = false;
        }

        async Task EscanearDni()
        {
            // A denied permission leaves the user on this page with only an alert.
            var permissionStatus = await PermisosHelper.SolicitarPermisoCamara();

            if (permissionStatus != PermissionStatus.Granted)
            {
                await DisplayHelper.DisplayAlert("Para continuar activá el permiso de acceso a la cámara.");
                return;
            }

            await Navegacion.IrAAltaDesafio();
        }

        private bool ValidarNroTramite()
        {
            // Resetting first means a later valid entry hides an earlier error.
            MostrarMensajeError = false;

            if (string.IsNullOrWhiteSpace(Alta.NroTramiteDni))
            {
                MostrarMensajeError = true;
                return false;
            }

            // Only the length is checked, not that the characters are digits. Example: "12345"
            // fails here, while any 11-character string passes.
            if (Alta.NroTramiteDni.Length != 11)
            {
                MostrarMensajeError = true;
                return false;
            }

            return true;
        }
    }
}
