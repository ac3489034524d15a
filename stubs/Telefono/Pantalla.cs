// Phone stand-in, step 3: a text screen in place of the glass, used because no Android screen runs here. It is
// generic over MAUI's controls and knows no page of the app: it prints the page on the glass, numbering what
// can be used, and runs the user's commands as the platform would (a tap runs the Button's Command or Clicked,
// the TapGestureRecognizer's Command with its parameter, the Switch's toggle, a list's selection). Its methods
// run on the phone's UI thread (Dispositivo.EnUI).
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Google.Android.Material.BottomNavigation;
using Microsoft.Maui.Controls.Handlers.Compatibility;
using ZXing.Net.Maui.Controls;

namespace Telefono;

public class Pantalla
{
    public const string Ayuda =
        "Comandos: tocar N · escribir N texto · elegir N opción · tab N · volver · bajar · camara archivo.pgm · archivo ruta · sin-red · con-red · pantalla · salir";

    static readonly MethodInfo sendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.NonPublic | BindingFlags.Instance);
    static readonly ConditionalWeakTable<Element, Dictionary<object, View>> materializados = [];

    sealed class Control
    {
        public Func<string> Tocar;
        public Action<string> Escribir;
        public Func<string, string> Elegir;
    }

    readonly List<Control> controles = [];
    StringBuilder sb;

    /// <summary>The glass as text; the numbers it gives are those that the next command uses.</summary>
    public string Dibujar()
    {
        controles.Clear();
        sb = new StringBuilder();
        var pagina = Dispositivo.PaginaActual;
        sb.AppendLine($"══════ {pagina?.GetType().Name}{(string.IsNullOrEmpty(pagina?.Title) ? "" : " · " + pagina.Title)} ══════");

        if (Dispositivo.Alertas.Count > 0)
        {
            var alerta = Dispositivo.Alertas[0];
            sb.AppendLine($"  ┌─ {alerta.Titulo}");
            sb.AppendLine($"  │ {Plano(alerta.Mensaje)}");
            if (alerta.Aceptar != null)
                sb.AppendLine($"  └ [{Numerar(new() { Tocar = () => Responder(true) })}] {alerta.Aceptar}");
            if (alerta.Cancelar != null)
                sb.AppendLine($"  └ [{Numerar(new() { Tocar = () => Responder(false) })}] {alerta.Cancelar}");
            return sb.ToString();
        }

        if (Dispositivo.ArchivoPedido != null)
        {
            sb.AppendLine($"  (se abrió el selector de {Dispositivo.ArchivoPedido}: `archivo ruta` elige un archivo, `archivo` solo cancela)");
            return sb.ToString();
        }

        if (pagina == null)
            return sb.ToString();

        if (HayAtras(pagina))
            Linea($"[{Numerar(new() { Tocar = Atras })}] ← atrás");
        foreach (var item in pagina.ToolbarItems)
            Linea($"[{Numerar(new() { Tocar = () => item.IsEnabled ? Activar(item) : "(deshabilitado: no responde)" })}] (menú) {item.Text}");
        if (Shell.GetTitleView(pagina) is View titulo)
            Recorrer(titulo, false);
        Recorrer(pagina, false);

        if (Barra() is { } barra && Shell.GetTabBarIsVisible(pagina))
        {
            var pestanas = barra.Menu.Select((nombre, i) =>
                $"{i + 1}) {nombre}{(i == barra.SelectedItemId ? "*" : "")}{(barra.GetBadge(i) is { IsVisible: true } badge ? $" ({badge.Number})" : "")}");
            sb.AppendLine($"  ─── tab N: {string.Join("  ", pestanas)}");
        }
        return sb.ToString();
    }

    /// <summary>Runs one command line; returns what to tell the user, or null.</summary>
    public string Ejecutar(string linea)
    {
        var partes = linea.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (partes.Length == 0)
            return null;
        var resto = partes.Length > 1 ? linea.Trim()[(partes[0].Length + 1)..].Trim() : "";
        var texto = partes.Length > 2 ? partes[2] : "";
        Control control = null;
        if (partes[0] is "tocar" or "escribir" or "elegir"
            && (partes.Length < 2 || !int.TryParse(partes[1], out var n) || (control = controles.ElementAtOrDefault(n - 1)) == null))
            return "No hay ningún control con ese número.";

        try
        {
            switch (partes[0])
            {
                case "tocar":
                    return control.Tocar == null ? "Eso no se toca: usá escribir o elegir." : control.Tocar();
                case "escribir":
                    if (control.Escribir == null)
                        return "Eso no es un campo de texto.";
                    control.Escribir(texto);
                    return null;
                case "elegir":
                    return control.Elegir == null ? "Eso no es una lista ni una fecha." : control.Elegir(texto);
                case "tab":
                    if (Barra() is not { } barra || !int.TryParse(resto, out var tab) || tab < 1 || tab > barra.Menu.Count)
                        return "No hay esa pestaña.";
                    barra.Tocar(tab - 1);
                    return null;
                case "volver":
                    return Atras();
                case "bajar":
                    // A swipe to the end of the page's list: the list scrolls until its last item is visible.
                    if (Buscar<ItemsView>(Dispositivo.PaginaActual) is not { } desplazable)
                        return "No hay ninguna lista en esta página.";
                    var ultimo = (desplazable.ItemsSource?.Cast<object>().Count() ?? 0) - 1;
                    // A list with no items cannot be scrolled: nothing happens.
                    if (ultimo < 0)
                        return null;
                    // Only LastVisibleItemIndex and CenterItemIndex are set here, so
                    // FirstVisibleItemIndex and the offsets and deltas stay 0. On Android the
                    // platform list fills all of them when it scrolls.
                    desplazable.SendScrolled(new ItemsViewScrolledEventArgs { LastVisibleItemIndex = ultimo, CenterItemIndex = ultimo });
                    return null;
                case "camara":
                    if (Buscar<CameraBarcodeReaderView>(Dispositivo.PaginaActual) is not { } camara)
                        return "La cámara no está abierta en esta página.";
                    camara.RecibirCuadro(resto);
                    return null;
                case "archivo":
                    if (Dispositivo.ArchivoPedido == null)
                        return "Ningún selector espera un archivo.";
                    Dispositivo.ElegirArchivo(resto);
                    return null;
                case "sin-red":
                    Dispositivo.HayRed = false;
                    return "(el teléfono queda sin red)";
                case "con-red":
                    Dispositivo.HayRed = true;
                    return "(el teléfono vuelve a tener Internet)";
                case "pantalla":
                    return null;
                default:
                    return Ayuda;
            }
        }
        catch (Exception e)
        {
            return $"[teléfono] error: {e.Message}";
        }
    }

    int Numerar(Control control)
    {
        controles.Add(control);
        return controles.Count;
    }

    void Linea(string texto) => sb.AppendLine("  " + texto);

    static string Plano(string texto) => Regex.Replace(texto ?? "", @"\s*\n\s*", " ").Trim();

    static string Responder(bool aceptar)
    {
        Dispositivo.Responder(aceptar);
        return null;
    }

    static string Activar(MenuItem item)
    {
        ((IMenuItemController)item).Activate();
        return null;
    }

    static BottomNavigationView Barra() =>
        Dispositivo.Ventana?.Page is Shell { Handler: ShellRenderer renderer } shell && shell.CurrentItem is IShellItemController { ShowTabs: true }
            ? renderer.BottomView
            : null;

    static bool HayAtras(Page pagina)
    {
        if (Dispositivo.Ventana.Page is not Shell shell)
            return pagina.Navigation.NavigationStack.Count > 1;
        var comportamiento = Shell.GetBackButtonBehavior(pagina);
        return comportamiento?.IsVisible != false && shell.Navigation.NavigationStack.Count > 1;
    }

    /// <summary>Android's back: the window passes it to the page (Shell: BackButtonBehavior's command, else a pop).</summary>
    static string Atras() =>
        ((IWindow)Dispositivo.Ventana).BackButtonClicked() ? null : "(no hay adónde volver: la app pasaría a segundo plano)";

    static IEnumerable<TapGestureRecognizer> Toques(View vista) => vista.GestureRecognizers.OfType<TapGestureRecognizer>();

    static string Tocar(View vista, IEnumerable<TapGestureRecognizer> toques)
    {
        if (!vista.IsEnabled)
            return "(deshabilitado: no responde)";
        foreach (var toque in toques.ToList())
            sendTapped.Invoke(toque, [vista, null]);
        return null;
    }

    static bool Visible(Element e) => e is not VisualElement v || (v.IsVisible && v.Opacity > 0);

    static IEnumerable<Element> Hijos(Element e) => ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>();

    static T Buscar<T>(Element e) where T : Element =>
        e == null || !Visible(e) ? null : e as T ?? Hijos(e).Select(Buscar<T>).FirstOrDefault(x => x != null);

    static string Deshabilitado(VisualElement v) => v.IsEnabled ? "" : " (deshabilitado)";

    /// <summary>
    /// Prints an element and what it holds. Inside something tappable (soloControles) only the controls are
    /// printed, since its texts are already on its own line.
    /// </summary>
    void Recorrer(Element e, bool soloControles)
    {
        if (!Visible(e))
            return;

        switch (e)
        {
            case CameraBarcodeReaderView:
                Linea("(cámara abierta: `camara archivo.pgm` le muestra un cuadro)");
                return;
            case WebView web:
                var contenido = web.Source is HtmlWebViewSource html ? Plano(Regex.Replace(Regex.Replace(html.Html ?? "", @"<(style|script)[^>]*>.*?</\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase), "<[^>]+>", " "))
                    : (web.Source as UrlWebViewSource)?.Url;
                contenido = System.Net.WebUtility.HtmlDecode(Regex.Replace(contenido ?? "", @"\s+", " ")).Trim();
                Linea($"(web) {(contenido.Length > 600 ? contenido[..600] + "…" : contenido)}");
                return;
            case Label label:
                Etiqueta(label, soloControles);
                return;
            case InputView campo when campo is Entry or Editor:
                var clave = campo is Entry { IsPassword: true };
                var valor = clave ? new string('•', campo.Text?.Length ?? 0) : campo.Text;
                Linea($"[{Numerar(new() { Escribir = t => Escribir(campo, t) })}] campo{(string.IsNullOrEmpty(campo.Placeholder) ? "" : $" «{campo.Placeholder}»")}: {valor}_{Deshabilitado(campo)}");
                return;
            case Button boton:
                Linea($"[{Numerar(new() { Tocar = () => Pulsar(boton) })}] [ {boton.Text} ]{Deshabilitado(boton)}");
                return;
            case Switch interruptor:
                Linea($"[{Numerar(new() { Tocar = () => Cambiar(interruptor, () => interruptor.IsToggled = !interruptor.IsToggled) })}] interruptor: {(interruptor.IsToggled ? "sí" : "no")}{Deshabilitado(interruptor)}");
                return;
            case CheckBox casilla:
                Linea($"[{Numerar(new() { Tocar = () => Cambiar(casilla, () => casilla.IsChecked = !casilla.IsChecked) })}] casilla: {(casilla.IsChecked ? "☑" : "☐")}{Deshabilitado(casilla)}");
                return;
            case RadioButton radio:
                Linea($"[{Numerar(new() { Tocar = () => Cambiar(radio, () => radio.IsChecked = true) })}] ({(radio.IsChecked ? "•" : " ")}) {radio.Content}{Deshabilitado(radio)}");
                return;
            case Picker lista:
                var opciones = string.Join(", ", lista.Items.Select((o, i) => $"{i + 1}) {o}"));
                Linea($"[{Numerar(new() { Elegir = t => Elegir(lista, t) })}] lista{(string.IsNullOrEmpty(lista.Title) ? "" : $" «{lista.Title}»")}: {(lista.SelectedIndex >= 0 && lista.SelectedIndex < lista.Items.Count ? lista.Items[lista.SelectedIndex] : "—")} · opciones: {opciones}{Deshabilitado(lista)}");
                return;
            case DatePicker fecha:
                Linea($"[{Numerar(new() { Elegir = t => Fechar(fecha, t) })}] fecha: {fecha.Date:dd/MM/yyyy}{Deshabilitado(fecha)}");
                return;
            case ActivityIndicator { IsRunning: true }:
                Linea("(cargando…)");
                return;
            case ItemsView items:
                Lista(items, items.ItemsSource, items.ItemTemplate, soloControles);
                return;
            case ListView listView:
                Lista(listView, listView.ItemsSource, listView.ItemTemplate, soloControles);
                return;
            case TableView tabla:
                foreach (var seccion in tabla.Root)
                {
                    if (!string.IsNullOrEmpty(seccion.Title))
                        Linea(seccion.Title);
                    foreach (var celda in seccion)
                        Celda(celda, soloControles);
                }
                return;
        }

        if (e is View vista && Toques(vista).Any())
        {
            Linea($"[{Numerar(new() { Tocar = () => Tocar(vista, Toques(vista)) })}] {Textos(vista)}{Deshabilitado(vista)}");
            soloControles = true;
        }
        foreach (var hijo in Hijos(e))
        {
            // A page's title view is also its child; Dibujar has printed it already, at the top.
            if (e is not Page || hijo != Shell.GetTitleView(e))
                Recorrer(hijo, soloControles);
        }
    }

    void Etiqueta(Label label, bool soloControles)
    {
        var tocable = Toques(label).Any();
        if (label.FormattedText is { } formato)
        {
            var texto = new StringBuilder();
            var conSpans = false;
            foreach (var span in formato.Spans)
            {
                var toques = span.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                if (toques.Count == 0)
                {
                    texto.Append(span.Text);
                    continue;
                }
                texto.Append($"[{Numerar(new() { Tocar = () => Tocar(label, toques) })}]«{span.Text}»");
                conSpans = true;
            }
            if (tocable)
                Linea($"[{Numerar(new() { Tocar = () => Tocar(label, Toques(label)) })}] {Plano(texto.ToString())}");
            else if (!soloControles || conSpans)
                Linea(Plano(texto.ToString()));
        }
        else if (!string.IsNullOrWhiteSpace(label.Text) && (tocable || !soloControles))
        {
            Linea(tocable ? $"[{Numerar(new() { Tocar = () => Tocar(label, Toques(label)) })}] {Plano(label.Text)}" : Plano(label.Text));
        }
    }

    void Celda(Cell celda, bool soloControles)
    {
        switch (celda)
        {
            case ViewCell { View: { } vista }:
                Recorrer(vista, soloControles);
                break;
            case SwitchCell interruptor:
                // The cell's IsEnabled is not checked here, so a disabled SwitchCell still flips
                // On. On the platform a disabled cell does not respond to a tap.
                Linea($"[{Numerar(new() { Tocar = () => { interruptor.On = !interruptor.On; return null; } })}] {interruptor.Text}: {(interruptor.On ? "sí" : "no")}");
                break;
            case TextCell texto:
                // Only the cell's Command runs here, without checking IsEnabled, and the Tapped
                // event is not raised. On the platform, a tap on an enabled TextCell raises Tapped
                // as well as running the command.
                Linea($"[{Numerar(new() { Tocar = () => { texto.Command?.Execute(texto.CommandParameter); return null; } })}] {texto.Text} {texto.Detail}".TrimEnd());
                break;
        }
    }

    /// <summary>
    /// A list's items, each materialised from the item template with the item as BindingContext and parented
    /// to the list (so RelativeSource ancestor bindings resolve), once per item. A selectable list numbers
    /// each item for its selection.
    /// </summary>
    void Lista(Element lista, System.Collections.IEnumerable origen, DataTemplate plantilla, bool soloControles)
    {
        if (lista is StructuredItemsView { Header: { } cabecera })
            Contenido(lista, cabecera, soloControles);

        var items = origen?.Cast<object>().ToList() ?? [];
        if (items.Count == 0 && lista is ItemsView { EmptyView: { } vacio })
            Contenido(lista, vacio, soloControles);

        var vistas = materializados.GetOrCreateValue(lista);
        foreach (var item in items)
        {
            if (!vistas.TryGetValue(item, out var vista))
                vistas[item] = vista = Materializar(lista, plantilla is DataTemplateSelector selector ? selector.SelectTemplate(item, lista) : plantilla, item);

            // For a ListView this only sets SelectedItem, so ItemTapped is never raised. On the
            // platform a tap on a row raises ItemTapped as well as selecting it.
            var seleccion = lista switch
            {
                SelectableItemsView { SelectionMode: not SelectionMode.None } s => (Func<string>)(() => Seleccionar(s, item)),
                ListView { SelectionMode: not ListViewSelectionMode.None } l => () => { l.SelectedItem = item; return null; },
                _ => null,
            };
            if (vista == null)
            {
                Linea(seleccion == null ? item.ToString() : $"[{Numerar(new() { Tocar = seleccion })}] {item}");
                continue;
            }
            if (seleccion != null && Visible(vista))
            {
                var marcado = lista is SelectableItemsView sv && (Equals(sv.SelectedItem, item) || sv.SelectedItems?.Contains(item) == true)
                    || lista is ListView lv && Equals(lv.SelectedItem, item);
                Linea($"[{Numerar(new() { Tocar = seleccion })}] {(marcado ? "◉" : "○")} {Textos(vista)}");
            }
            Recorrer(vista, soloControles || seleccion != null);
        }

        if (lista is StructuredItemsView { Footer: { } pie })
            Contenido(lista, pie, soloControles);
    }

    void Contenido(Element lista, object contenido, bool soloControles)
    {
        if (contenido is Element elemento)
        {
            // As the platform's list does, a view given as header, footer or empty view joins the list, so it takes the
            // list's BindingContext.
            if (elemento.Parent == null)
                lista.AddLogicalChild(elemento);
            Recorrer(elemento, soloControles);
        }
        else if (!soloControles)
            Linea(contenido.ToString());
    }

    static View Materializar(Element lista, DataTemplate plantilla, object item)
    {
        var contenido = plantilla?.CreateContent();
        var elemento = contenido as Element;
        if (elemento == null)
            return null;
        elemento.BindingContext = item;
        elemento.Parent = lista;
        return contenido as View ?? (contenido as ViewCell)?.View;
    }

    static string Seleccionar(SelectableItemsView lista, object item)
    {
        if (lista.SelectionMode == SelectionMode.Single)
            lista.SelectedItem = item;
        else if (!lista.SelectedItems.Remove(item))
            lista.SelectedItems.Add(item);
        return null;
    }

    /// <summary>The visible texts (and image names) inside a view, on one line.</summary>
    static string Textos(Element e)
    {
        if (!Visible(e))
            return "";
        var propio = e switch
        {
            // Bold text shows as *text* (for example, an unread item).
            Label l when l.FontAttributes.HasFlag(FontAttributes.Bold) && !string.IsNullOrWhiteSpace(l.FormattedText?.ToString() ?? l.Text) => $"*{Plano(l.FormattedText?.ToString() ?? l.Text)}*",
            Label l => Plano(l.FormattedText?.ToString() ?? l.Text),
            Image { Source: FileImageSource archivo } => $"‹{Path.GetFileNameWithoutExtension(archivo.File)}›",
            Button b => b.Text,
            _ => null,
        };
        return propio ?? string.Join(" ", Hijos(e).Select(Textos).Where(t => !string.IsNullOrWhiteSpace(t)));
    }

    static string Pulsar(Button boton)
    {
        if (!boton.IsEnabled)
            return "(deshabilitado: no responde)";
        ((IButtonController)boton).SendClicked();
        return null;
    }

    static string Cambiar(VisualElement control, Action cambio)
    {
        if (!control.IsEnabled)
            return "(deshabilitado: no responde)";
        cambio();
        return null;
    }

    static void Escribir(InputView campo, string texto)
    {
        if (!campo.IsEnabled || campo.IsReadOnly)
            return;
        // The whole text is assigned at once, so TextChanged fires once with the final value and
        // Completed is not raised. Typing on the platform changes the text keystroke by keystroke.
        campo.Text = texto.Length > campo.MaxLength ? texto[..campo.MaxLength] : texto;
    }

    static string Elegir(Picker lista, string opcion)
    {
        if (!lista.IsEnabled)
            return "(deshabilitado: no responde)";
        var indice = int.TryParse(opcion, out var n) && n >= 1 && n <= lista.Items.Count ? n - 1
            : lista.Items.IndexOf(lista.Items.FirstOrDefault(o => string.Equals(o, opcion, StringComparison.CurrentCultureIgnoreCase))
                ?? lista.Items.FirstOrDefault(o => o.Contains(opcion, StringComparison.CurrentCultureIgnoreCase)));
        if (indice < 0)
            return "No está esa opción.";
        lista.SelectedIndex = indice;
        return null;
    }

    static string Fechar(DatePicker fecha, string texto)
    {
        if (!fecha.IsEnabled)
            return "(deshabilitado: no responde)";
        if (!DateTime.TryParse(texto, new CultureInfo("es-AR"), DateTimeStyles.None, out var dia)
            && !DateTime.TryParse(texto, CultureInfo.InvariantCulture, DateTimeStyles.None, out dia))
            return "Fecha no válida (dd/mm/aaaa).";
        fecha.Date = dia.Date;
        return null;
    }
}
