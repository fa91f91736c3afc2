/*
 * Shows the rules page from the server in a web view and mirrors its loading state in IsBusy,
 * which is set in the constructor and at each navigation start and cleared when a navigation
 * finishes; back always goes to the home route.
 */
using Colors = Microsoft.Maui.Graphics.Colors;
using Microsoft.Maui.Controls;
using Application = Microsoft.Maui.Controls.Application;
using Shell = Microsoft.Maui.Controls.Shell;
using System.Net.NetworkInformation;

namespace GalmeVo.Pages;

public partial class RulesPage : ContentPage
{
    public new bool IsBusy { get => base.IsBusy; set => base.IsBusy = value; }
    public RulesPage()
    {
        InitializeComponent();
        this.BindingContext = this;
        IsBusy = true;
        WebView1.Source = AppConstants.BASE_URL + "MobApp/Rules.html";
    }
    private void WebView_Navigated(object sender, WebNavigatedEventArgs e)
    {
        IsBusy = false;
    }

    private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
    {
        IsBusy = true;
    }

    protected override bool OnBackButtonPressed()
    {
        base.OnBackButtonPressed();
        Shell.Current.GoToAsync("//HomePage");
        // Returning true marks the back press as handled, so the default back navigation does not
        // also run.
        return true;
    }
}
