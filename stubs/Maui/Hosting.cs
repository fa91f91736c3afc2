// Stand-in for MAUI's hosting (Microsoft.Maui, .Hosting, .Controls.Hosting): the app is built on
// Microsoft.Extensions.DependencyInjection and Logging, as MAUI builds it.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;

namespace Microsoft.Maui
{
    public interface IActivationState { }

    public interface IApplication
    {
        Window CreateWindow(IActivationState? activationState);
    }

    public interface IPlatformApplication
    {
        static IPlatformApplication? Current { get; set; }
        IServiceProvider Services { get; }
        IApplication Application { get; }
    }

    public readonly struct CornerRadius
    {
        /// <summary>
        /// The radius is discarded in this stub, unlike MAUI, where it sets all four corners.
        /// </summary>
        public CornerRadius(double uniformRadius) { }
    }
}

namespace Microsoft.Maui.Hosting
{
    public sealed class MauiApp
    {
        MauiApp(IServiceProvider services) => Services = services;

        public IServiceProvider Services { get; }

        public static MauiAppBuilder CreateBuilder() => new();

        internal static MauiApp Build(IServiceCollection services) => new(services.BuildServiceProvider());
    }

    public sealed class MauiAppBuilder : ILoggingBuilder
    {
        /// <summary>
        /// Registers only logging, whereas MAUI's builder also adds its own default services.
        /// </summary>
        internal MauiAppBuilder() => Services.AddLogging();

        public IServiceCollection Services { get; } = new ServiceCollection();
        public ILoggingBuilder Logging => this;

        public MauiApp Build() => MauiApp.Build(Services);
    }
}

namespace Microsoft.Maui.Controls.Hosting
{
    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder UseMauiApp<TApp>(this MauiAppBuilder builder) where TApp : class, IApplication
        {
            builder.Services.AddSingleton<IApplication, TApp>();
            return builder;
        }
    }
}
