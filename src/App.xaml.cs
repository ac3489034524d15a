using Microsoft.Maui.Storage;
using TalsaVan.Mobile.App.Services;
using TalsaVan.Mobile.App.Models;
using System.Net.Http;
using CommunityToolkit.Maui;

namespace TalsaVan.Mobile.App
{
    public partial class App : Application
    {
        //inicializa y obtiene la info de la sesion
        //utilizar "App.Sesion" para obtener/editar la informacion de la sesion
        public static Sesion Sesion = new Sesion();

        public App()
        {
            // Loads the App.xaml resources, so it must run before AppShell is built.
            InitializeComponent();
            MainPage = new AppShell();
        }

        public static Color GetColor(string claveColor)
        {
            // Throws unless the key names a Color in App.xaml, such as "ColorVerde".
            return (Color)Current.Resources[claveColor];
        }
    }
}
