/*
 * Shows an About Us HTML page, loaded from the app's base URL, in a web view. The navigation
 * handlers switch the injected view model's IsBusy so a busy state follows each page load.
 */
namespace GalmeVo.Pages;

public partial class AboutUsPage : ContentPage
{
    private readonly AboutUsPageViewModel vm;

    public AboutUsPage(AboutUsPageViewModel vm)
    {
        InitializeComponent();
        BindingContext = this.vm = vm;
        // Set before Source, so the page counts as busy until WebView_Navigated clears it.
        vm.IsBusy = true;
        WebView1.Source = AppConstants.BASE_URL + "MobApp/AboutUs.html";
    }

    private void WebView_Navigated(object sender, WebNavigatedEventArgs e)
    {
        vm.IsBusy = false;
    }

    private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
    {
        vm.IsBusy = true;
    }
}
