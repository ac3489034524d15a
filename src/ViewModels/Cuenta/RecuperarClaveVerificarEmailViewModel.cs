/*
 * Checks that the email the user types matches the one held in the inherited Datos, then asks
 * UsuarioService for a questionnaire and navigates to the questionnaire page. The command
 * validates first and returns early without any service call when validation fails, showing the
 * reason through MensajeError. The data for the next page is packed into a ConsultaVid, whose
 * DatosAdicionales carry Datos, the question and its timeout under string keys.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Models.Vid;
using TalsaVan.Mobile.App.Services.Pelvelix.Usuario;
using TalsaVan.Mobile.App.Utils.Exceptions;
using TalsaVan.Mobile.App.Utils.Helpers;
using TalsaVan.Mobile.App.Views.Cuenta;

namespace TalsaVan.Mobile.App.ViewModels.Cuenta;

/// <summary>
/// ViewModel encargado de verificar el email para recuperar la clave.
/// </summary>
public partial class RecuperarClaveVerificarEmailViewModel : RecuperarClaveViewModel
{
    #region Constructor / Propiedades

    private readonly UsuarioService usuarioService;

    /// <summary>
    ///   Es el email ingresado por el usuario.
    /// </summary>
    [ObservableProperty]
    private string email;

    /// <summary>
    /// Mensaje de error para el email ingresado.
    /// </summary>
    [ObservableProperty]
    private string mensajeError;

    public RecuperarClaveVerificarEmailViewModel(UsuarioService usuarioService)
    {
        this.usuarioService = usuarioService;
    }

    #endregion

    #region Métodos Comunes

    /// <summary>
    /// Método para validar el email.
    /// </summary>
    [RelayCommand]
    private async Task GenerarCuestionario()
    {
        try
        {
            // A failed check returns before IsBusy is set, and MensajeError already holds the
            // reason.
            if (!ValidarEmail())
                return;  

            IsBusy = true;

            var pedido = new PedidoGenerarCuestionarioDto
            {
                IdUsuario = Datos.IdUsuario
            };

            var respuesta = await usuarioService.GenerarCuestionarioVid(pedido);
            // This exception lands in the general catch, which shows a fixed message instead of
            // this text.
            if (!respuesta.TodoOk)
                throw new Exception("No fue posible generar el cuestionario");

            var consultaVid = new ConsultaVid();
            consultaVid.IdConsultaVid = respuesta.IdConsultaVid;
            // The "Datos" key is the one RecuperarClaveTokenViewModel reads back in
            // OnConsultaVidChanged to restore the recovery state.
            consultaVid.DatosAdicionales.Add("Datos", Datos);
            consultaVid.DatosAdicionales.Add("Pregunta", respuesta.Pregunta);
            consultaVid.DatosAdicionales.Add("Timeout", respuesta.TimeOutPregunta);

            await Navegacion.IrAPagina<RecuperarClaveCuestionarioPage>(Navegacion.ArmarParametros(consultaVid));
        }
        catch (SinInternetException ex)
        {
            await DisplayHelper.DisplayAlert(ex);
        }
        catch (Exception)
        {
            await DisplayHelper.DisplayAlert("No fue posible generar el cuestionario.\nPor favor, intentá más tarde.");
        }
        finally
        {
            IsBusy = false;
        }
    }
 
    /// <summary>
    /// Método privado para validar email.
    /// </summary>
    /// <returns>True cuando es Válido.</returns>
    private bool ValidarEmail()
    {
        // Cleared first, so a message from an earlier attempt goes away once the input passes
        // every check.
        MensajeError = string.Empty;
        
        if (string.IsNullOrWhiteSpace(Email))
        {
            MensajeError = "Ingresá tu correo electrónico";
            return false;
        }

        if (!EmailHelper.ValidarEmail(Email))
        {
            MensajeError = "El correo electrónico es inválido";
            return false;
        }

        if (!Email.Equals(Datos.Email, StringComparison.CurrentCultureIgnoreCase))
        {
            MensajeError = "No es el correo con el que estás asociado";
            return false;
        }

        return true;
    }

    #endregion
}
