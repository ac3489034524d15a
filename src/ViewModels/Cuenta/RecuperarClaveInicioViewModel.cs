using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Models.Cuenta;
using TalsaVan.Mobile.App.Models.Vid;
using TalsaVan.Mobile.App.Services.Pelvelix.Usuario;
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;
using TalsaVan.Mobile.App.Views.Cuenta;

namespace TalsaVan.Mobile.App.ViewModels.Cuenta;

/// <summary>
/// Inicio de la recuperación de clave: el usuario elige recibir el código por email o por SMS.
/// </summary>
public partial class RecuperarClaveInicioViewModel : RecuperarClaveViewModel
{
    private readonly UsuarioService usuarioService;

    [ObservableProperty]
    private ObservableCollection<OpcionRecuperoClave> opciones;

    /// <summary>
    /// Número de Atención al Cliente (el mismo de AtencionAlClientePage).
    /// </summary>
    public string TelefonoContacto { get; } = "+54 11 5555 0100";

    public RecuperarClaveInicioViewModel(UsuarioService usuarioService)
    {
        this.usuarioService = usuarioService;
        DatosChanged += OnDatosChanged;
    }

    /// <summary>
    /// The e-mail option needs an address to describe; the SMS option is always offered, and asks
    /// for the number when the phone is not validated.
    /// </summary>
    private void OnDatosChanged(object? sender, RecuperarClaveDatosDto value)
    {
        var opciones = new ObservableCollection<OpcionRecuperoClave>();
        if (!string.IsNullOrWhiteSpace(value.Email))
        {
            opciones.Add(new OpcionRecuperoClave(value, RecuperoClaveMetodo.Email));
        }

        opciones.Add(new OpcionRecuperoClave(value, RecuperoClaveMetodo.Celular));
        Opciones = opciones;
    }

    [RelayCommand]
    private void SeleccionarOpcion(OpcionRecuperoClave opcion)
    {
        foreach (var o in Opciones)
        {
            o.Seleccionada = false;
        }

        opcion.Seleccionada = true;
    }

    [RelayCommand]
    private async Task Contactar()
    {
        await Launcher.Default.OpenAsync(new Uri("tel:" + TelefonoContacto.Replace(" ", string.Empty)));
    }

    /// <summary>
    /// E-mail not allowed → the e-mail fix flow. SMS to a phone not validated → verify identity
    /// (e-mail, then questionnaire) before registering the phone. Otherwise the code is sent and the
    /// token page opens.
    /// </summary>
    [RelayCommand]
    private async Task EnviarCodigo()
    {
        var opcion = Opciones?.FirstOrDefault(o => o.Seleccionada);
        if (opcion == null)
        {
            await DisplayHelper.DisplayAlert("Elegí cómo recibir el código de verificación.");
            return;
        }

        try
        {
            Datos.Metodo = opcion.Metodo;
            // The token page registers the phone while CelularValidado is false, which only applies
            // to an SMS sent to a phone not validated yet.
            Datos.CelularValidado = opcion.Metodo == RecuperoClaveMetodo.Email || opcion.CelularValidado;

            if (opcion.Metodo == RecuperoClaveMetodo.Email && !Datos.EmailPermitido)
            {
                var parametros = new DatosEmailNoValidoDto
                {
                    Documento = Datos.Documento,
                    Email = Datos.Email,
                    IdUsuario = Datos.IdUsuario,
                    Navegacion = FlujoNavegacion.RecuperoClave
                };

                await Navegacion.IrAPagina<EmailNoValidoPage>(Navegacion.ArmarParametros(parametros));
                return;
            }

            if (opcion.DebeValidarCelular)
            {
                if (!ValidarCelular(opcion))
                {
                    return;
                }

                Datos.Area = opcion.Area.Trim();
                Datos.Numero = opcion.Numero.Trim();
                await Navegacion.IrAPagina<RecuperarClaveVerificarEmailPage>(Navegacion.ArmarParametros(Datos));
                return;
            }

            IsBusy = true;
            var respuesta = await CuentaHelper.GenerarConsultaVidParaRecuperarClave(Datos, usuarioService);

            var consultaVid = new ConsultaVid();
            consultaVid.IdConsultaVid = respuesta.IdConsultaVid;
            consultaVid.DatosAdicionales.Add("Datos", Datos);
            await Navegacion.IrAPagina<RecuperarClaveTokenPage>(Navegacion.ArmarParametros(consultaVid));
        }
        catch (SinInternetException ex)
        {
            await DisplayHelper.DisplayAlert(ex);
        }
        catch (Exception ex)
        {
            var titulo = Datos.Metodo == RecuperoClaveMetodo.Email ? "No se envió el email" : "No se envió el SMS";
            await DisplayHelper.DisplayAlert(titulo, ex.Message);
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Same rules as the sign-up phone step (area 2–4 digits, number 6–8, 10 in all), on the
    /// trimmed text.
    /// </summary>
    private bool ValidarCelular(OpcionRecuperoClave opcion)
    {
        opcion.MensajeErrorArea = string.Empty;
        opcion.MensajeErrorNumero = string.Empty;
        var area = opcion.Area?.Trim() ?? string.Empty;
        var numero = opcion.Numero?.Trim() ?? string.Empty;

        if (string.IsNullOrEmpty(area))
        {
            opcion.MensajeErrorArea = "Ingresá tu código de área.";
        }
        else if (!Normalizaciones.regexSoloNumeros.IsMatch(area) || area.Length < 2 || area.Length > 4)
        {
            opcion.MensajeErrorArea = "Ingresá un código de área válido.";
        }

        if (string.IsNullOrEmpty(numero))
        {
            opcion.MensajeErrorNumero = "Ingresá tu número de teléfono.";
        }
        else if (!Normalizaciones.regexSoloNumeros.IsMatch(numero) || numero.Length < 6 || numero.Length > 8)
        {
            opcion.MensajeErrorNumero = "Ingresá un número de teléfono válido.";
        }
        else if (string.IsNullOrEmpty(opcion.MensajeErrorArea) && area.Length + numero.Length != 10)
        {
            opcion.MensajeErrorNumero = "El número no es válido, debes ingresar 10 dígitos.";
        }

        return string.IsNullOrEmpty(opcion.MensajeErrorArea) && string.IsNullOrEmpty(opcion.MensajeErrorNumero);
    }
}
