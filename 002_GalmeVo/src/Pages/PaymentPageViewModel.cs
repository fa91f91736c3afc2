/*
 * Holds state for a payment view: a video category passed through navigation builds a checkout URL
 * that carries the user's token, and two navigation commands switch IsBusy. ApplyQueryAttributes
 * runs when navigation passes parameters. Init hides the web view and starts LoadData on a
 * thread-pool task.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using NormeDex.DTO;
using GalmeVo.Services;

namespace GalmeVo.Pages;

public partial class PaymentPageViewModel : BaseMVVM, IQueryAttributable
{
    private readonly IMyApiService my_ApiService;

    [ObservableProperty]
    private bool _isNoData = false;

    [ObservableProperty]
    private bool _isShowWebView = false;

    [ObservableProperty]
    private string _paymentLink;


    [ObservableProperty]
    private VideoCatDTO _selectedVideoCat = new VideoCatDTO();

    public PaymentPageViewModel(IMyApiService My_ApiService)
    {
        my_ApiService = My_ApiService;
        Title = "Payment";
    }

    public void Init()
    {
        IsShowWebView = false;
        Task.Run(() => LoadData());
    }

    [RelayCommand]
    private async Task LoadData()
    {
        if (IsBusy)
            return;
        IsBusy = true;
        IsBusy = false;
    }
    public async void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        try
        {
            // Both checks must pass; a missing key or null value leaves the earlier category,
            // title and link unchanged.
            if (query.ContainsKey("VideoCatData") && query["VideoCatData"] is not null)
            {
                // A value of another type throws InvalidCastException here, which the catch below
                // shows as a toast.
                SelectedVideoCat = (VideoCatDTO)query["VideoCatData"];
                Title = $" Pay for {SelectedVideoCat.CatTitle}";
                // Example: VideoCatId 3 gives BASE_URL + "home/PaymentCheckout?vcat=3&mytoken="
                // plus the token; a null UserBasicDetail throws here and is shown as a toast.
                PaymentLink = $"{AppConstants.BASE_URL}home/PaymentCheckout?vcat={SelectedVideoCat.VideoCatId}&mytoken={AppConstants.UserBasicDetail!.Token}";
            }
        }
        catch (Exception ex)
        {
            await MasterClass.ShowToast(ex.Message);
            return;
        }
    }

    [RelayCommand]
    private async Task OnNavigated()
    {
        IsBusy = false;
        await Task.CompletedTask;
    }
    [RelayCommand]
    private async Task OnNavigating()
    {
        IsBusy = true;
        await Task.CompletedTask;
    }
}
