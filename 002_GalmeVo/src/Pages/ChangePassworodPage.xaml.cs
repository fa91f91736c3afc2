/*
 * Password change screen. The page gets its view model from dependency injection and binds to it.
 * The generated SaveCommand sends the user name with the old and new passwords to the API service,
 * then goes to the login route, or shows an alert with the error.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using GalmeVo.Models.Request;
using GalmeVo.Services;

namespace GalmeVo.Pages;

public partial class ChangePassworodPageViewModel : BaseMVVM
{
    private readonly IMyApiService myApiService;

    [ObservableProperty]
    private string userName;

    [ObservableProperty]
    private string oldPassword;

    [ObservableProperty]
    private string newPassword;

    public ChangePassworodPageViewModel(IMyApiService myApiService)
    {
        this.myApiService = myApiService;
    }

    [RelayCommand]
    async Task Save()
    {
        // A tap while a save is running is ignored, and finally clears IsBusy so a failed save
        // doesn't leave the button dead.
        if (IsBusy) return;
        try
        {
            IsBusy = true;
            var changePasswordReq = new ChangePasswordReq
            {
                UserName = UserName,
                OldPassword = OldPassword,
                NewPassword = NewPassword
            };
            var result = await myApiService.ChangePassword(changePasswordReq);
            // Only a reply whose Message is exactly "OK" succeeds; a null reply falls back to the
            // fixed error text.
            if (result?.Message != "OK")
            {
                throw new Exception(result?.Message ?? "Er1013: Please try after some time");
            }
            await Shell.Current.GoToAsync("///LoginPage");
        }
        catch (Exception ex)
        {
            await Shell.Current.DisplayAlert("Error!", ex.Message, "OK");
        }
        finally
        {
            IsBusy = false;
        }
    }
}

public partial class ChangePassworodPage : ContentPage
{
    public ChangePassworodPage(ChangePassworodPageViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
