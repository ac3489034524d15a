using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalsaVan.Mobile.App.Models;
using TalsaVan.Mobile.App.Utils.Helpers;

namespace TalsaVan.Mobile.App.ViewModels.Perfil
{
    /// <summary>
    /// Result of deleting the account. The page is shown inside a NavigationPage that replaces the
    /// Shell, so nothing here may use Shell.Current before Volver restores it.
    /// </summary>
    public partial class ResultadoCuentaEliminadaViewModel : BaseViewModel
    {
        [ObservableProperty]
        private string icono;
        [ObservableProperty]
        private string primerTexto;
        [ObservableProperty]
        private string segundoTexto;

        /// <summary>
        /// Navegacion.IrAResultadoCuentaEliminada saves the outcome just before it resolves the
        /// page, so it is already there when this transient view model is built.
        /// </summary>
        public ResultadoCuentaEliminadaViewModel()
        {
            Title = "Eliminar Cuenta";

            if (PreferenciasHelper.Traer<bool>(Constantes.ClaveCuentaEliminada))
            {
                Icono = "ico_validado";
                PrimerTexto = "Tu cuenta ha sido eliminada.";
                SegundoTexto = "Gracias por haber usado TalsaVan.";
            }
            else
            {
                Icono = "ico_alert";
                PrimerTexto = "No fue posible eliminar tu cuenta.";
                SegundoTexto = "Por favor, intentá más tarde.";
            }
        }

        /// <summary>
        /// Rebuilds the Shell: with the session cleared it opens the login, otherwise the menu.
        /// </summary>
        [RelayCommand]
        private async Task Volver()
        {
            await Navegacion.IrAInicio();
        }
    }
}
