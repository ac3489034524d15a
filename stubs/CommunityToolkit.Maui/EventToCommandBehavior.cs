// Stand-in for the CommunityToolkit.Maui package: no NuGet registry here serves it, so this holds only
// the part of EventToCommandBehavior that the pages use (EventName, Command) and the toolkit's XAML
// namespace (MainPage.xaml, AjustesPage.xaml).
using System.Reflection;
using System.Windows.Input;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Behaviors")]

namespace CommunityToolkit.Maui.Behaviors;

/// <summary>
/// When the event named by EventName fires on the view it is attached to, runs Command with the
/// event's arguments as parameter. Its BindingContext is that of the view, and follows its changes,
/// so Command="{Binding ...}" resolves against the page's view model.
/// </summary>
public class EventToCommandBehavior : Behavior<VisualElement>
{
    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

    public string EventName { get; set; }

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    EventInfo evento;
    Delegate manejador;

    protected override void OnAttachedTo(VisualElement bindable)
    {
        base.OnAttachedTo(bindable);
        BindingContext = bindable.BindingContext;
        bindable.BindingContextChanged += OnBindingContextChanged;

        evento = bindable.GetType().GetEvent(EventName)
            ?? throw new ArgumentException($"{bindable.GetType().Name} has no event named '{EventName}'.");
        manejador = Delegate.CreateDelegate(evento.EventHandlerType!, this,
            typeof(EventToCommandBehavior).GetMethod(nameof(OnEventRaised), BindingFlags.NonPublic | BindingFlags.Instance)!);
        evento.AddEventHandler(bindable, manejador);
    }

    protected override void OnDetachingFrom(VisualElement bindable)
    {
        evento?.RemoveEventHandler(bindable, manejador);
        bindable.BindingContextChanged -= OnBindingContextChanged;
        BindingContext = null;
        base.OnDetachingFrom(bindable);
    }

    void OnBindingContextChanged(object sender, EventArgs e) => BindingContext = ((BindableObject)sender).BindingContext;

    void OnEventRaised(object sender, EventArgs e)
    {
        if (Command?.CanExecute(e) == true)
            Command.Execute(e);
    }
}
