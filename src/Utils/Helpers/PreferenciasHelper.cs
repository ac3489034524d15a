using Newtonsoft.Json;

namespace TalsaVan.Mobile.App.Utils.Helpers;

/// <summary>
/// Values kept in the device Preferences. A string is stored as it is; any other value (char,
/// DateTime?, bool, int, objects such as DatosInforme) as its JSON. Saving null removes the key.
/// </summary>
public static class PreferenciasHelper
{
    public static bool Existe(string clave)
    {
        return Preferences.Default.ContainsKey(clave);
    }

    public static T Traer<T>(string clave)
    {
        var valor = Preferences.Default.Get<string>(clave, null);
        if (typeof(T) == typeof(string))
        {
            return (T)(object)valor;
        }

        return valor == null ? default : JsonConvert.DeserializeObject<T>(valor);
    }

    public static void Guardar<T>(string clave, T valor)
    {
        if (valor == null)
        {
            Eliminar(clave);
            return;
        }

        Preferences.Default.Set(clave, valor is string texto ? texto : JsonConvert.SerializeObject(valor));
    }

    public static void Eliminar(string clave)
    {
        Preferences.Default.Remove(clave);
    }
}
