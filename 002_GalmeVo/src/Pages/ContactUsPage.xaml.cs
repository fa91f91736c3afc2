/*
 * Loads the contact page from the server into a web view and shows the busy flag during each
 * navigation.
 */
namespace GalmeVo.Pages;

public partial class ContactUsPage : ContentPage
{
    public new bool IsBusy { get => base.IsBusy; set => base.IsBusy = value; }
    public ContactUsPage()
    {
        InitializeComponent();
        BindingContext = this;

        IsBusy = true;
        WebView1.Source = AppConstants.BASE_URL + "MobApp/ContactUs.html";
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
        // Returning true consumes the back press, so the app goes to the home route instead of
        // popping this page.
        base.OnBackButtonPressed();
        Shell.Current.GoToAsync("//HomePage", false);
        return true;
    }
}
