/*
 * One selectable way to recover a password, built from recovery data plus a chosen method. The
 * constructor copies the email and phone fields from the data object, clears both error messages
 * and leaves the option unselected. Titulo, Descripcion and the two visibility flags are computed
 * from Metodo and CelularValidado on each read.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using TalsaVan.Mobile.App.Utils;

namespace TalsaVan.Mobile.App.Models.Cuenta;

public partial class OpcionRecuperoClave : ObservableObject
{
    #region Propiedades

    [ObservableProperty]
    string mensajeErrorArea;
    [ObservableProperty]
    string mensajeErrorNumero;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(NoSeleccionada))]
    bool seleccionada;
    public string Email { get; set; }
    public string Area { get; set; }
    public string Numero { get; set; }
    public bool CelularValidado { get; set; }
    public RecuperoClaveMetodo Metodo { get; set; }
    /// <summary>
    /// Any method other than Email is titled "SMS".
    /// </summary>
    public string Titulo { get => Metodo == RecuperoClaveMetodo.Email ? "EMAIL" : "SMS"; }
    public string Descripcion
    {
        get
        {
            if (Metodo != RecuperoClaveMetodo.Email)
                return string.Format("Al celular terminado en {0}", Normalizaciones.OfuscarCelular(Numero));
            return string.Format("Al correo registrado\r\n{0}", Normalizaciones.OfuscarEmail(Email));
        }
    }
    public bool DescripcionVisible
    {
        get
        {
            // Hidden only for the Celular method when the phone is not validated, so this is
            // always the inverse of DebeValidarCelular.
            if (Metodo == RecuperoClaveMetodo.Celular)
            {
                if (CelularValidado)
                    return true;
                else
                    return false;
            }
            return true;
        }
    }
    public bool DebeValidarCelular { get => Metodo == RecuperoClaveMetodo.Celular ? !CelularValidado : false; }
    public bool NoSeleccionada { get => !Seleccionada; }

    #endregion

    #region Constructores

    public OpcionRecuperoClave(RecuperarClaveDatosDto datos, RecuperoClaveMetodo metodo)
    {
        Email = datos.Email;
        Area = datos.Area;
        Numero = datos.Numero;
        CelularValidado = datos.CelularValidado;
        Metodo = metodo;
        MensajeErrorArea = string.Empty;
        MensajeErrorNumero = string.Empty;
        Seleccionada = false;
    }

    #endregion
}
