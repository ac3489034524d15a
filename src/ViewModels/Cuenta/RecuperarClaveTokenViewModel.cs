using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Models.Cuenta;
using TalsaVan.Mobile.App.Models.Vid;
using TalsaVan.Mobile.App.Services.Pelvelix.Usuario;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;
using TalsaVan.Mobile.App.Views.Cuenta;

namespace TalsaVan.Mobile.App.ViewModels.Cuenta;

/// <summary>
/// ViewModel encargado de validar el cuestionario de la recuperacion de clave
/// </summary>
[QueryProperty(nameof(ConsultaVid), nameof(ConsultaVid))]
public partial class RecuperarClaveTokenViewModel : RecuperarClaveViewModel
{
    #region Constructor / Propiedades

    private readonly UsuarioService usuarioService;

    [ObservableProperty]
    private ConsultaVid consultaVid;

    /// <summary>
    /// Código de verificación - Primer número.
    /// </summary>
    [ObservableProperty]
    private string codigoPrimerDigito;

    /// <summary>
    /// Código de verificación - Segundo número.
    /// </summary>
    [ObservableProperty]
    private string codigoSegundoDigito;

    /// <summary>
    /// Código de verificación - Tercer número.
    /// </summary>
    [ObservableProperty]
    private string codigoTercerDigito;

    /// <summary>
    /// Código de verificación - Cuarto número.
    /// </summary>
    [ObservableProperty]
    private string codigoCuartoDigito;

    /// <summary>
    /// Código de verificación - Quinto número.
    /// </summary>
    [ObservableProperty]
    private string codigoQuintoDigito;

    /// <summary>
    /// Mensaje de error para el Número ingresado.
    /// </summary>
    [ObservableProperty]
    private string mensajeError;

    /// <summary>
    /// Destino al que se envió el código de verificación.
    /// </summary>
    [ObservableProperty]
    private string destinoToken;

    public RecuperarClaveTokenViewModel(UsuarioService usuarioService)
    {
        this.usuarioService = usuarioService;
    }

    #endregion

    #region Métodos comunes

    /// <inheritdoc />
    internal override async Task VolverAtras()
    {
        // Returns one step only when the previous page is the recovery start; from any other page
        // the whole flow restarts.
        if (Navegacion.LastPage is RecuperarClaveInicioPage)
            await base.VolverAtras();
        else
            await VolverAlInicio();
    }

    /// <summary>
    /// Metodo privado para llamar para generar un nuevo código de verificación a través del servicio.
    /// </summary>
    [RelayCommand]
    private async Task ReenviarCodigo()
    {
        try
        {
            IsBusy = true;

            // Each resend creates a new query on the server, so the stored id is replaced and the
            // next validation is sent against it.
            var respuesta = await CuentaHelper.GenerarConsultaVidParaRecuperarClave(Datos, usuarioService);
            ConsultaVid.IdConsultaVid = respuesta.IdConsultaVid;

            await DisplayHelper.DisplayAlert("Código de Verificación", "Un nuevo número de 5 dígitos ha sido enviado.");
        }
        catch (SinInternetException ex)
        {
            await DisplayHelper.DisplayAlert(ex);
        }
        catch (Exception ex)
        {
            // Only Email gets the email title; Celular and None both get the SMS title.
            var titulo = Datos.Metodo == RecuperoClaveMetodo.Email ? "No se envió el email" : "No se envió el SMS";
            await DisplayHelper.DisplayAlert(titulo, ex.Message);
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Método privado para validar el Token ingresado a través del servicio.
    /// </summary>
    [RelayCommand]
    private async Task ValidarCodigo()
    {
        try
        {
            // The five boxes are joined into one code; empty boxes make it shorter than five and
            // validation stops before any call.
            var codigo = CuentaHelper.ArmarCodigo([
                CodigoPrimerDigito,
                CodigoSegundoDigito,
                CodigoTercerDigito,
                CodigoCuartoDigito,
                CodigoQuintoDigito
            ]);
            if (!EsCodigoValido(codigo))
                return;

            IsBusy = true;
            var pedido = ArmarPedido(codigo);

            var respuesta = await usuarioService.ValidarTokenVid(pedido);
            // A rejected code is raised as a validation error, so the alert is shown and the
            // screen goes back.
            if (!respuesta.EsTokenValido)
                throw new ValidacionException("El código de verificación ingresado es incorrecto.");

            // A phone not yet validated is registered here instead of moving on to the new
            // password.
            if (!Datos.CelularValidado)
            {
                // The registration sends the phone as validated; Datos is marked only once it
                // succeeds, so a failed registration is tried again with the next valid code.
                var dto = new PedidoRegistrarCelularDto
                {
                    IdUsuario = Datos.IdUsuario,
                    Area = Datos.Area,
                    Numero = Datos.Numero,
                    CelularValidado = true
                };
                var respuestaReg = await usuarioService.RegistrarCelular(dto);
                if (!respuestaReg.TodoOk)
                    throw new Exception("Ocurrió un error al registrar el numero");

                Datos.CelularValidado = true;

                // The phone-validated page receives Datos with the flag already true.
                await Navegacion.IrAPagina<RecuperarClaveCelularValidadoPage>(Navegacion.ArmarParametros(Datos));
                return;
            }

            await GenerarNuevaClave();
        }
        catch (SinInternetException ex)
        {
            await DisplayHelper.DisplayAlert(ex);
        }
        catch (ValidacionException ex)
        {
            await DisplayHelper.DisplayAlert(ex);
            // Both failure paths leave the screen, so the user must request a new code from an
            // earlier step.
            await VolverAtras();
        }
        catch (Exception)
        {
            await DisplayHelper.DisplayAlert("Ocurrió un error al validar la clave. Por favor intentá nuevamente más tarde.");
            await VolverAtras();
        }
        finally
        {
            IsBusy = false;
        }
    }

    #endregion

    #region Auxiliares

    /// <summary>
    /// Método privado para validar el código ingresado.
    /// </summary>
    /// <param name="codigo">Código ingresado.</param>
    private bool EsCodigoValido(string codigo)
    {
        MensajeError = string.Empty;

        // Whitespace or fewer than five characters counts as incomplete; longer codes pass this
        // check.
        if (string.IsNullOrWhiteSpace(codigo) || codigo.Length < 5)
        {
            MensajeError = "Completá todos los casilleros con el código de verificación";
            return false;
        }
        return true;
    }

    /// <summary>
    /// Método privado que se ejecuta cuando cambia la consulta Vid.
    /// </summary>
    /// <param name="value">Valor seteado en la propiedad.</param>
    partial void OnConsultaVidChanged(ConsultaVid value)
    {
        // Navigation sets ConsultaVid; without the "Datos" entry, Datos and the destination text
        // stay as they were.
        if (consultaVid.DatosAdicionales.ContainsKey("Datos"))
        {
            Datos = (RecuperarClaveDatosDto)consultaVid.DatosAdicionales["Datos"];
            DestinoToken = Datos.Metodo == RecuperoClaveMetodo.Email ? "a tu email" : "por SMS";
        }
    }

    /// <summary>
    /// Método privado para generar el pedido de validazión.
    /// </summary>
    private PedidoValidacionVidDto ArmarPedido(string codigo)
    {
        var pedido = new PedidoValidacionVidDto
        {
            IdConsultaVid = ConsultaVid.IdConsultaVid
        };

        // Email and Celular send the same code in different fields; any other method cannot be
        // validated.
        switch (Datos.Metodo)
        {
            case RecuperoClaveMetodo.Email:
                pedido.TokenEmail = codigo;
                break;
            case RecuperoClaveMetodo.Celular:
                pedido.TokenCelular = codigo;
                break;
            default:
                throw new Exception("Ocurrió un error al generar el pedido de validación");
        }

        return pedido;
    }

    #endregion
}
