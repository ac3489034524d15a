namespace TalsaVan.Mobile.App.Utils.Helpers;

/// <summary>
/// Asks for a permission only when it is not yet granted. Where the platform has no permission to
/// ask (MAUI throws NotImplementedInReferenceAssemblyException), access is granted.
/// </summary>
public static class PermisosHelper
{
    public static Task<PermissionStatus> SolicitarPermisoCamara() => Solicitar<Permissions.Camera>();

    public static Task<PermissionStatus> SolicitarPermisoGaleria() => Solicitar<Permissions.Photos>();

    public static Task<PermissionStatus> SolicitarPermisoAlmacenamiento() => Solicitar<Permissions.StorageRead>();

    private static async Task<PermissionStatus> Solicitar<TPermiso>() where TPermiso : Permissions.BasePermission, new()
    {
        try
        {
            var estado = await Permissions.CheckStatusAsync<TPermiso>();
            if (estado == PermissionStatus.Granted)
            {
                return estado;
            }

            return await Permissions.RequestAsync<TPermiso>();
        }
        catch (NotImplementedException)
        {
            // MAUI's NotImplementedInReferenceAssemblyException is internal and derives from this one.
            return PermissionStatus.Granted;
        }
    }
}
