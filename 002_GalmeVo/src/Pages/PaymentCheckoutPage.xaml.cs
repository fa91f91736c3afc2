/*
 * Shows a checkout web page in a WebView, with the page itself as binding context, so IsBusy turns
 * on when navigation starts and off when it finishes.
 */
namespace GalmeVo.Pages;

public partial class PaymentCheckoutPage : ContentPage
{
    public PaymentCheckoutPage()
    {
        InitializeComponent();
        BindingContext = this;
        IsBusy = true;
        // Without user details no source is set, so IsBusy stays true.
        if (AppConstants.UserBasicDetail is not null)
        {
            string paymentLink = AppConstants.BASE_URL + "home/PaymentCheckout?vcat=1&mytoken=" + AppConstants.UserBasicDetail.Token;
            WebView1.Source = new UrlWebViewSource() { Url = paymentLink };
        }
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
