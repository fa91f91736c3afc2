/*
 * Loads the help page from the server into a web view, setting the busy flag when each navigation
 * starts and clearing it when it ends.
 */
namespace GalmeVo.Pages;

public partial class HelpPage : ContentPage
{
    public new bool IsBusy { get => base.IsBusy; set => base.IsBusy = value; }
    public HelpPage()
	{
		InitializeComponent();
        BindingContext = this;

        IsBusy = true;
        WebView1.Source = AppConstants.BASE_URL + "MobApp/Help.html";
    }

    private void WebView_Navigated(object sender, WebNavigatedEventArgs e)
    {
        IsBusy = false;
    }

    private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
    {
        IsBusy = true;
    }
}
