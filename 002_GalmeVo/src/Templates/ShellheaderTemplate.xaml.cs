/*
 * Supplies the shell header's user name and profile image. The view gets its view model from the
 * app's service provider. SetHeadder copies values from AppConstants.UserBasicDetail into the
 * generated observable properties, which stay at their defaults until it is called.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.DependencyInjection;

namespace GalmeVo.Templates;

public partial class ShellheaderTemplateViewModel : BaseMVVM
{
    [ObservableProperty]
    private string userFullName;

    [ObservableProperty]
    private string profileImg;

    public void SetHeadder()
    {
        var userSession = AppConstants.UserBasicDetail;
        // With no session both properties become empty strings rather than null. FistName "A" and
        // LastName "B" give "A B".
        UserFullName = userSession is null ? "" : userSession.FistName + " " + userSession.LastName;
        ProfileImg = userSession?.ProfileImg ?? "";
    }
}

public partial class ShellheaderTemplate : ContentView
{
    public ShellheaderTemplate()
    {
        InitializeComponent();
        // Throws if the view model is not registered. The ! only silences the null warning, so
        // Current must already be set.
        BindingContext = IPlatformApplication.Current!.Services.GetRequiredService<ShellheaderTemplateViewModel>();
    }
}
