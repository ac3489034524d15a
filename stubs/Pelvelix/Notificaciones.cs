// Part of the Pelvelix stand-in (see Program.cs): notifications (issue 9).
namespace Pelvelix;

public static class RutasNotificaciones
{
    public record PedidoNotificacionesVerMas(int IdUltimaNotificacion);
    public record PedidoNotificacionesLeida(int Id);

    /// <summary>The app takes a page of 9 or fewer as the last one (NotificacionesViewModel.TraerMasNotificaciones).</summary>
    private const int TamanioPagina = 10;

    public static void MapNotificaciones(WebApplication app, Estado estado)
    {
        // The first page, newest first.
        app.MapGet("notificaciones", (HttpContext ctx) => Pagina(Ordenadas(ctx.Usuario()))).ConSesion();

        // The page that follows the last one the app holds, in the same order. An id the user does not have gives none.
        app.MapPost("notificaciones/verMas", (PedidoNotificacionesVerMas p, HttpContext ctx) =>
        {
            var ordenadas = Ordenadas(ctx.Usuario());
            var ultima = ordenadas.FindIndex(n => n.Id == p.IdUltimaNotificacion);
            return Pagina(ordenadas.Skip(ultima < 0 ? ordenadas.Count : ultima + 1));
        }).ConSesion();

        // The read state stays on the server: the unread count at login (usuario/iniciar) reads it.
        app.MapPost("notificaciones/notificacionLeida", (PedidoNotificacionesLeida p, HttpContext ctx) =>
        {
            var notificacion = ctx.Usuario().Notificaciones.FirstOrDefault(n => n.Id == p.Id);
            if (notificacion == null)
            {
                return Results.NotFound();
            }
            notificacion.Leida = true;
            return Results.Ok();
        }).ConSesion();
    }

    private static List<Notificacion> Ordenadas(Usuario usuario) =>
        usuario.Notificaciones.OrderByDescending(n => n.FechaAlta).ThenByDescending(n => n.Id).ToList();

    /// <summary>One page as RespuestaNotificacionesDto.</summary>
    private static object Pagina(IEnumerable<Notificacion> notificaciones) => new
    {
        Notificaciones = notificaciones.Take(TamanioPagina).Select(n => new
        {
            n.Id,
            n.Titulo,
            n.TextoReducido,
            n.Cuerpo,
            n.Leida,
            n.Tipo,
            n.FechaAlta,
        }).ToList(),
    };
}
