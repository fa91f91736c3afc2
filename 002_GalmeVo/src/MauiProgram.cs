using CommunityToolkit.Maui;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using GalmeVo.GoogleServices;
using GalmeVo.Pages;
using GalmeVo.Services;
using GalmeVo.Templates;

namespace GalmeVo
{
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder
                .UseMauiApp<App>()
                .UseMauiCommunityToolkit();

            builder.Services.AddSingleton<IMyApiService, MyApiService>();
            builder.Services.AddSingleton<IConnectivity>(Connectivity.Current);
            builder.Services.AddSingleton<IAnalyticsService, AnalyticsService>();
            builder.Services.AddSingleton<ShellheaderTemplateViewModel>();

            builder.Services.AddTransient<LoginPage>();
            builder.Services.AddTransient<LoginPageViewModel>();
            builder.Services.AddTransient<ChangePassworodPage>();
            builder.Services.AddTransient<ChangePassworodPageViewModel>();
            builder.Services.AddTransient<RegisterPage>();
            builder.Services.AddTransient<RegisterPageViewModel>();
            builder.Services.AddTransient<HomePage>();
            builder.Services.AddTransient<HomeViewModel>();
            builder.Services.AddTransient<VideoListPage>();
            builder.Services.AddTransient<VideoListPageViewModel>();
            builder.Services.AddTransient<VideoPage>();
            builder.Services.AddTransient<VideoPageViewModel>();
            builder.Services.AddTransient<PaymentPage>();
            builder.Services.AddTransient<PaymentPageViewModel>();
            builder.Services.AddTransient<PaymentCheckoutPage>();
            builder.Services.AddTransient<PendingMembership>();
            builder.Services.AddTransient<PendingMembershipViewModel>();
            builder.Services.AddTransient<ThankYouPage>();
            builder.Services.AddTransient<ThankYouPageViewModel>();
            builder.Services.AddTransient<AboutUsPage>();
            builder.Services.AddTransient<AboutUsPageViewModel>();
            builder.Services.AddTransient<ContactUsPage>();
            builder.Services.AddTransient<RulesPage>();
            builder.Services.AddTransient<HelpPage>();
            builder.Services.AddTransient<LoginDeniedPage>();
            builder.Services.AddTransient<LogoutMessagePage>();

#if DEBUG
            builder.Logging.AddDebug();
#endif

            return builder.Build();
        }
    }
}
