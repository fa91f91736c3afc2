// Stand-in for the phone: Android's part, which starts the app, and MAUI's screen, which shows it and takes a
// person's taps and typing. It starts the portal server's stand-in (stubs/Server) on a free loopback port unless
// GALMEVO_BASE_URL is set, starts the app as Android does (MainApplication, then MainActivity), and then reads
// commands, one a line, from standard input, printing the screen after each (see README.md).
using System.Collections;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Android.Runtime;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Mvvm.Input;
using Firebase.Messaging;
using GalmeVo;
using GalmeVo.Platforms.Android.Services;
using GalmeVo.Stubs.Server;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

if (Environment.GetEnvironmentVariable("GALMEVO_BASE_URL") is null)
{
    var server = await PortalServer.StartAsync();
    Environment.SetEnvironmentVariable("GALMEVO_BASE_URL", server.BaseUrl);
    Console.WriteLine($"Portal server stand-in: {server.BaseUrl}");
}
Launch();
Console.WriteLine(Settle());

while (Console.ReadLine() is { } line)
{
    var words = line.Trim().Split(' ', 2);
    var rest = words.Length > 1 ? words[1].Trim() : "";
    if (words[0] == "quit") break;
    try
    {
        await Run(words[0], rest);
    }
    catch (Exception ex)
    {
        Console.WriteLine($"Device: {(ex is TargetInvocationException { InnerException: { } inner } ? inner.Message : ex.Message)}");
    }
    if (Application.Current is null) break;
    Console.WriteLine(Settle());
}

// As Android does at launch: the application, then the main activity.
static void Launch()
{
    // Android builds the application object itself through its Java runtime with a real handle;
    // here it is constructed directly and OnCreate is called by hand, and the MauiApplication stub
    // ignores the zero handle.
    new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer).OnCreate();
    new MainActivity().PerformCreate(null);
}

static async Task Run(string command, string rest)
{
    var shell = Shell.Current!;
    var context = shell.CurrentPage?.BindingContext;
    switch (command)
    {
        case "show":
            break;
        case "set":
            var (path, text) = (rest.Split(' ', 2)[0], rest.Contains(' ') ? rest.Split(' ', 2)[1] : "");
            var names = path.Split('.');
            var target = names[..^1].Aggregate(context, (o, name) => o?.GetType().GetProperty(name)?.GetValue(o));
            var property = target?.GetType().GetProperty(names[^1]) ?? throw new ArgumentException($"no field {path}");
            property.SetValue(target, Convert.ChangeType(text, property.PropertyType));
            break;
        case "tap":
            var args = rest.Split(' ', 3);
            var button = context?.GetType().GetProperty(args[0] + "Command")?.GetValue(context) as ICommand
                ?? throw new ArgumentException($"no button {args[0]}");
            object? parameter = args.Length > 1 ? string.Join(' ', args[1..]) : null;
            if (args.Length == 3 && context!.GetType().GetProperty(args[1])?.GetValue(context) is IList list && int.TryParse(args[2], out var index))
                parameter = list[index];
            if (button is IAsyncRelayCommand asyncButton) await asyncButton.ExecuteAsync(parameter);
            else button.Execute(parameter);
            break;
        case "go":
            await shell.GoToAsync(rest.StartsWith('/') ? rest : "//" + rest);
            break;
        case "back":
            shell.SendBackButtonPressed();
            break;
        case "logout":
            ((AppShell)shell).LogoutCommand.Execute(null);
            break;
        case "snack":
            Snackbar.Last?.Action?.Invoke();
            break;
        case "pick":
            FilePicker.NextFile = Path.GetFullPath(rest);
            break;
        case "offline":
        case "online":
            ((Connectivity)Connectivity.Current).NetworkAccess = command == "online" ? NetworkAccess.Internet : NetworkAccess.None;
            break;
        case "token":
            // Android's Firebase SDK creates the messaging service and calls it with real tokens
            // and messages; here each command makes a new service object, and a pushed message
            // carries no data entries.
            new FirebaseNotification_Service().OnNewToken(rest);
            break;
        case "push":
            var message = rest.Split('|', 2);
            new FirebaseNotification_Service().OnMessageReceived(new RemoteMessage(message[0], message.ElementAtOrDefault(1) ?? "", new Dictionary<string, string>()));
            break;
        case "restart":
            Launch();
            break;
        default:
            Console.WriteLine("Device: commands are show, set, tap, go, back, logout, snack, pick, offline, online, token, push, restart, quit");
            break;
    }
}

// Waits until the app's work is done (the view model not busy, the screen unchanged for half a second), then renders the screen.
static string Settle()
{
    string screen = "", last = "";
    for (int still = 0, tries = 0; still < 10 && tries < 300; tries++)
    {
        Thread.Sleep(50);
        try { screen = Render(); } catch (InvalidOperationException) { continue; }
        var page = Shell.Current?.CurrentPage;
        var busy = page?.BindingContext?.GetType().GetProperty("IsBusy")?.GetValue(page.BindingContext) is true;
        still = screen == last && !busy ? still + 1 : 0;
        last = screen;
    }
    return screen;
}

static string Render()
{
    var shell = Shell.Current;
    var page = shell?.CurrentPage;
    if (shell is null || page is null) return "(nothing on the screen)";
    var screen = new StringBuilder($"=== {page.GetType().Name}: {page.Title ?? shell.Title}\n");
    Describe(page.BindingContext, screen);
    foreach (var field in page.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(WebView)))
        screen.AppendLine($"  [web page] {Regex.Replace(((WebView)field.GetValue(page)!).Text, @"<title>.*?</title>|<[^>]+>|\s+", " ").Trim()}");
    screen.AppendLine($"  [flyout header] {Brief((shell.FlyoutHeader as BindableObject)?.BindingContext)}");
    screen.AppendLine($"  [flyout footer] {(shell.FlyoutFooter as Label)?.Text}");
    return screen.ToString();
}

static void Describe(object? context, StringBuilder screen)
{
    if (context is null) return;
    var properties = context.GetType().GetProperties().Where(p => p.DeclaringType!.Assembly != typeof(Page).Assembly && p.GetIndexParameters().Length == 0);
    var buttons = properties.Where(p => typeof(ICommand).IsAssignableFrom(p.PropertyType)).Select(p => p.Name[..^"Command".Length]);
    screen.AppendLine($"  buttons: {string.Join(", ", buttons)}");
    foreach (var property in properties.Where(p => !typeof(ICommand).IsAssignableFrom(p.PropertyType)))
    {
        var value = property.GetValue(context);
        if (value is IEnumerable list and not string)
        {
            screen.AppendLine($"  {property.Name}:");
            var index = 0;
            foreach (var item in list) screen.AppendLine($"    [{index++}] {Brief(item)}");
        }
        else screen.AppendLine($"  {property.Name}: {Brief(value)}");
    }
}

static string Brief(object? value) => value switch
{
    null => "",
    string or ValueType or ImageSource => value.ToString()!,
    _ => string.Join(", ", value.GetType().GetProperties().Select(p => (p.Name, Value: p.GetValue(value)?.ToString()))
        .Where(p => !string.IsNullOrEmpty(p.Value)).Select(p => $"{p.Name}={p.Value}")),
};
