/*
 * Plain menu entry pairing a title and an icon source with an OpcionMenu value.
 */
namespace TalsaVan.Mobile.App.Models.Menu;

public class MenuItem
{
    public string Title { get; set; }
    public string IconSource { get; set; }
    public OpcionMenu Opcion { get; set; }
}
