// Stand-in for Microsoft.Maui.Controls (MAUI cannot be had here): the pages, the Shell and its navigation,
// the WebView and alerts, done plainly. An alert writes one line to standard output, the phone's screen.
using System.ComponentModel;
using System.Globalization;
using System.Windows.Input;

namespace Microsoft.Maui.Controls
{
    public class BindableObject
    {
        readonly List<(object Target, string Property, string Path)> bindings = new();
        object? bindingContext;

        public object? BindingContext
        {
            get => bindingContext;
            set
            {
                if (bindingContext is INotifyPropertyChanged old) old.PropertyChanged -= OnContextChanged;
                bindingContext = value;
                if (value is INotifyPropertyChanged now) now.PropertyChanged += OnContextChanged;
                bindings.ForEach(Apply);
            }
        }

        // What the XAML stand-in emits for {Binding Path} on the root or on a named element: one way, from the BindingContext.
        protected void Bind(object target, string property, string path)
        {
            bindings.Add((target, property, path));
            Apply(bindings[^1]);
        }

        void OnContextChanged(object? sender, PropertyChangedEventArgs e) =>
            bindings.Where(b => b.Path.Split('.')[0] == e.PropertyName).ToList().ForEach(Apply);

        void Apply((object Target, string Property, string Path) binding)
        {
            object? value = BindingContext;
            foreach (var name in binding.Path.Split('.'))
                value = value?.GetType().GetProperty(name)?.GetValue(value);
            var property = binding.Target.GetType().GetProperty(binding.Property)!;
            if (value is not null && !property.PropertyType.IsInstanceOfType(value))
                value = property.PropertyType.GetMethod("op_Implicit", new[] { value.GetType() })?.Invoke(null, new[] { value });
            property.SetValue(binding.Target, value);
        }
    }

    public class VisualElement : BindableObject { }

    public class View : VisualElement { }

    public class ContentView : View { }

    public class Label : View
    {
        public string? Text { get; set; }
    }

    public class Button : View
    {
        public string? Text { get; set; }
        /// <summary>
        /// Nothing here raises Clicked, while MAUI raises it when the button is tapped.
        /// </summary>
        public event EventHandler? Clicked;
    }

    public class Page : VisualElement
    {
        public string? Title { get; set; }
        public bool IsBusy { get; set; }

        protected virtual void OnAppearing() { }

        protected virtual bool OnBackButtonPressed() => false;

        public bool SendBackButtonPressed() => OnBackButtonPressed();

        internal void SendAppearing() => OnAppearing();

        /// <summary>
        /// Returns a finished task at once, whereas MAUI's task completes only when the user
        /// dismisses the alert.
        /// </summary>
        public Task DisplayAlert(string title, string message, string cancel)
        {
            Console.WriteLine($"Alert: {title} {message} [{cancel}]");
            return Task.CompletedTask;
        }
    }

    public class ContentPage : Page { }

    public class Window
    {
        public Window(Page page) => Page = page;
        public Page Page { get; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class Application : IApplication
    {
        public Application() => Current = this;

        public static Application? Current { get; private set; }
        public Page? MainPage { get; set; }

        protected virtual Window CreateWindow(IActivationState? activationState) => new(MainPage!);

        Window IApplication.CreateWindow(IActivationState? activationState) => CreateWindow(activationState);

        public void Quit()
        {
            Console.WriteLine("The app has quit");
            Current = null;
        }
    }

    public class DataTemplate
    {
        public DataTemplate(Type type) => Type = type;
        internal Type Type { get; }
    }

    public class ShellContent
    {
        public string? Route { get; set; }
        public DataTemplate? ContentTemplate { get; set; }
    }

    public static class Routing
    {
        static readonly Dictionary<string, Type> routes = new();

        public static void RegisterRoute(string route, Type type)
        {
            lock (routes) routes[LastSegment(route)] = type;
        }

        internal static Type? Find(string name)
        {
            lock (routes) return routes.GetValueOrDefault(name);
        }

        internal static string LastSegment(string route) => route.Split('?')[0].Split('/', StringSplitOptions.RemoveEmptyEntries).Last();
    }

    public class Shell : Page
    {
        readonly List<Page> stack = new();

        public static Shell? Current => Application.Current?.MainPage as Shell;
        public IList<ShellContent> Items { get; } = new List<ShellContent>();
        public object? FlyoutHeader { get; set; }
        public object? FlyoutFooter { get; set; }

        public Page? CurrentPage
        {
            get { lock (stack) return stack.LastOrDefault(); }
        }

        public Task GoToAsync(string route) => GoTo(route, null);

        public Task GoToAsync(string route, bool animate) => GoTo(route, null);

        public Task GoToAsync(string route, IDictionary<string, object> parameters) => GoTo(route, parameters);

        Task GoTo(string route, IDictionary<string, object>? parameters)
        {
            var name = Routing.LastSegment(route);
            var type = Routing.Find(name) ?? Items.FirstOrDefault(i => i.Route == name)?.ContentTemplate?.Type
                ?? throw new ArgumentException($"unable to figure out route for: {route}");
            var services = IPlatformApplication.Current!.Services;
            var page = (Page)(services.GetService(type) ?? Activator.CreateInstance(type)!);
            parameters ??= new Dictionary<string, object>();
            (page as IQueryAttributable)?.ApplyQueryAttributes(parameters);
            (page.BindingContext as IQueryAttributable)?.ApplyQueryAttributes(parameters);
            lock (stack)
            {
                if (route.StartsWith("//")) stack.Clear();
                stack.Add(page);
            }
            page.SendAppearing();
            return Task.CompletedTask;
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage?.SendBackButtonPressed() == true) return true;
            lock (stack)
            {
                if (stack.Count < 2) return false;
                stack.RemoveAt(stack.Count - 1);
            }
            CurrentPage!.SendAppearing();
            return true;
        }
    }

    public class Command : ICommand
    {
        readonly Action execute;

        public Command(Action execute) => this.execute = execute;

        public event EventHandler? CanExecuteChanged;

        /// <summary>
        /// CanExecute is always true and CanExecuteChanged is never raised; MAUI's Command also
        /// offers a canExecute predicate and ChangeCanExecute.
        /// </summary>
        public bool CanExecute(object? parameter) => true;

        public void Execute(object? parameter) => execute();
    }

    public class ImageSource
    {
        string description = "";

        public static implicit operator ImageSource(string file) => new() { description = file };

        /// <summary>
        /// The stream function is never called, so nothing is read, unlike MAUI, which opens the
        /// stream when the image loads.
        /// </summary>
        public static ImageSource FromStream(Func<Stream> stream) => new() { description = "picked image" };

        public override string ToString() => description;
    }

    public class WebViewSource
    {
        public static implicit operator WebViewSource(string url) => new UrlWebViewSource { Url = url };
    }

    public class UrlWebViewSource : WebViewSource
    {
        public string Url { get; set; } = "";
    }

    public enum WebNavigationResult { Success, Failure }

    /// <summary>
    /// Carries no Url, Cancel or navigation event as MAUI's WebNavigatingEventArgs does, so a
    /// handler can neither inspect nor cancel the navigation.
    /// </summary>
    public class WebNavigatingEventArgs : EventArgs { }

    public class WebNavigatedEventArgs : EventArgs
    {
        /// <summary>
        /// MAUI's WebNavigatedEventArgs also carries the Url and source; here only the result is
        /// kept.
        /// </summary>
        public WebNavigatedEventArgs(WebNavigationResult result) => Result = result;
        public WebNavigationResult Result { get; }
    }

    // Setting Source fetches the page over HTTP and keeps its text.
    public class WebView : View
    {
        static readonly HttpClient http = new();
        WebViewSource? source;

        public event EventHandler<WebNavigatingEventArgs>? Navigating;
        public event EventHandler<WebNavigatedEventArgs>? Navigated;

        public string Text { get; private set; } = "";

        public WebViewSource? Source
        {
            get => source;
            set
            {
                source = value;
                // The page is fetched as raw text in the background, without rendering or running
                // scripts, unlike MAUI's WebView, which hands the address to the platform's
                // browser.
                if (value is UrlWebViewSource web) _ = Load(web.Url);
            }
        }

        async Task Load(string url)
        {
            Navigating?.Invoke(this, new WebNavigatingEventArgs());
            var result = WebNavigationResult.Success;
            try
            {
                Text = await http.GetStringAsync(url);
            }
            catch (Exception ex)
            {
                Text = ex.Message;
                result = WebNavigationResult.Failure;
            }
            Navigated?.Invoke(this, new WebNavigatedEventArgs(result));
        }
    }

    public interface IQueryAttributable
    {
        void ApplyQueryAttributes(IDictionary<string, object> query);
    }

    public interface IValueConverter
    {
        object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture);
        object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture);
    }
}
