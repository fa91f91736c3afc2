/*
 * Login page that keeps its view model and calls its Chk method every time the page appears.
 */
namespace GalmeVo.Pages;

public partial class LoginPage : ContentPage
{
    private readonly LoginPageViewModel vm;

    public LoginPage(LoginPageViewModel vm)
    {
        InitializeComponent();
        BindingContext = this.vm = vm;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        vm.Chk();
    }
}
