/*
 * Enumerations shared across the app: upload source, ID document type, navigation flow, Shell page
 * templates, sign-up stages, notification kinds, question state, menu options and CUIT prefix.
 * Most start at 1; ShellTemplate and PrefijoCuit start at 0.
 */
namespace TalsaVan.Mobile.App.Models
{
    public enum ModoSubidaDocumento
    {
        Camara = 1,
        Galeria = 2,
        Archivos = 3
    }

    public enum TipoDocumentoEnum
    {
        Dni = 1,
        Cuit = 2
    }

    public enum FlujoNavegacion
    {
        Alta =1, 
        Login = 2,
        RecuperoClave = 3
    }

    /// <summary>
    /// Localizador and Notificaciones are the values the Android tab renderer maps to badge
    /// positions 2 and 3; the enum values are not those positions.
    /// </summary>
    public enum ShellTemplate
    {
        Main = 0,
        Login = 1,
        Perfil = 2,
        Informe = 3,
        Localizador = 4,
        Notificaciones = 5,
        Menu = 6
    }

    public enum EstadoAlta
    {
        NuevoUsuario = 1,
        Celular = 2,
        Email = 3,
        Cuestionario = 4,
        Selfie = 5,
        Dni = 6,
        Finalizado = 7
    }

    public enum TipoNotificacion
    {
        Informativa = 1,
        Actualizacion = 2,
        Solicitud = 3
    }

    public  enum EstadoPregunta
    {
        Pendiente = 1, 
        Respondiendo= 2,
        Respondida = 3
    }

    public enum OpcionMenu
    {
        CerrarSesion = 1, 
        CambiarClave = 2,
        Ajustes = 3,
        MiCuenta =4,
        Reclamos = 5
    }

    public enum PrefijoCuit { Indeterminado=0, Femenino = 1, Masculino = 2, Empresa = 3 }

}
