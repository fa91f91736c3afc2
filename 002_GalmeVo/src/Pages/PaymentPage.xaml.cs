
/*
 * Hosts a payment WebView and toggles IsBusy around each navigation, starting busy so the
 * indicator shows before the first page finishes loading.
 */
namespace GalmeVo.Pages;

public partial class PaymentPage : ContentPage
{
    PaymentPageViewModel _viewModel;
    public PaymentPage(PaymentPageViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = _viewModel = viewModel;
       
        IsBusy = true;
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
