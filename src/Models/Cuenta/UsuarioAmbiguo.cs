/*
 * Selectable entry built from a DatosUsuarioDto. It keeps the raw document and the business name
 * formatted by Normalizaciones.FormatearNombre. DocumentoFormateado runs
 * DocumentosHelper.Formatear on every read. The entry starts unselected, and setting Seleccionada
 * also notifies NoSeleccionada.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using TalsaVan.Mobile.App.Utils;
using TalsaVan.Mobile.App.Utils.Helpers;

namespace TalsaVan.Mobile.App.Models.Cuenta;

public partial class UsuarioAmbiguo : ObservableObject
{
    #region Propiedades

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(NoSeleccionada))]
    bool seleccionada;
    public string Documento { get; set; }
    public string RazonSocial { get; set; }
    public bool NoSeleccionada { get => !Seleccionada; }
    public string DocumentoFormateado { get => DocumentosHelper.Formatear(Documento); }

    #endregion

    #region Constructores
    public UsuarioAmbiguo(DatosUsuarioDto datosUsuario)
    {
        Documento = datosUsuario.Documento;
        RazonSocial = Normalizaciones.FormatearNombre(datosUsuario.RazonSocial);
        Seleccionada = false;
    }

    #endregion
}
