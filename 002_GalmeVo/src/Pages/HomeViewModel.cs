/*
 * Loads the video categories for the home screen and sends a chosen category either to its video
 * list or to payment. The constructor queues LoadData on the main thread, and LoadData splits the
 * categories by price into free and paid collections. The command checks access, fetches the first
 * page of videos if allowed, logs the view, and passes the category, request and list as Shell
 * parameters.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using NormeDex.DTO;
using GalmeVo.GoogleServices;
using GalmeVo.Services;
using System.Collections.ObjectModel;


namespace GalmeVo.Pages;

public partial class HomeViewModel : BaseMVVM
{
	private readonly IMyApiService myApiService;
    private readonly IAnalyticsService _analyticsService;

    public ObservableCollection<VideoCatDTO> VideoCatList { get; } = new ObservableCollection<VideoCatDTO>();
    public ObservableCollection<VideoCatDTO> FreeVideoCatList { get; } = new ObservableCollection<VideoCatDTO>();
    [ObservableProperty]
    private VideoCatDTO videoCatData;

    [ObservableProperty]
    private bool isNoData;

    [ObservableProperty]
    string userFullName;

    public HomeViewModel(IMyApiService myApiService, IAnalyticsService analyticsService)
	{
		this.myApiService = myApiService;
		_analyticsService = analyticsService;
		if(AppConstants.UserBasicDetail != null)
		{
			// Writing the backing field directly raises no change notification.
			userFullName = AppConstants.UserBasicDetail.FistName + " " + AppConstants.UserBasicDetail.LastName;
        }
		// The task is discarded, but LoadData catches its own exceptions, so none go unobserved.
		_ = MainThread.InvokeOnMainThreadAsync(LoadData);
    }

    private async Task LoadData()
	{
		IsBusy = true;
		IsNoData = false;
		try
		{
			List<VideoCatDTO> allVideoCatList = await myApiService.GetVideoCatList();
			if (allVideoCatList.Count > 0)
			{
				foreach (VideoCatDTO cat in allVideoCatList)
				{
					// Only a price of exactly zero counts as free; any other value, negative
					// included, goes to the paid list.
					if(cat.Price == 0)
					{
						FreeVideoCatList.Add(cat);

                    }
					else
					{
						VideoCatList.Add(cat);
					}
				}
				
				
			}
			else
			{
				IsNoData = true;
            }
			IsBusy = false;
        }
		catch (Exception)
		{
			// A failed load only clears the busy flag, and the lists keep any items already added.
			IsBusy = false;
		}
    }

	[RelayCommand]
	async Task GoToVideoListDetails(VideoCatDTO SelectedCat)
	{
        try
        {
            IsBusy = true;
			bool IsAllowtoView = false;

            VideoListReq VideoLReq = new VideoListReq();
            VideoLReq.PageSize = 10;
            VideoLReq.PageNo = 1;
			VideoLReq.VideoCatId = SelectedCat.VideoCatId;
			VideoLReq.IsInfi = false;
			List<VideoDTO>? videoList = new List<VideoDTO>();
			// Free categories skip the order lookup.
			if(SelectedCat.Price == 0)
			{
				IsAllowtoView = true;
			}
			else
			{
                VideoOrderDTO? videoOrderDTO = await myApiService.GetLatestVideoOrder(SelectedCat.VideoCatId);
                if (videoOrderDTO != null)
				{
					// A null order or ReDays of zero or less leaves viewing blocked, which leads
					// to the payment route.
					if(videoOrderDTO.ReDays>0)
					{
                        IsAllowtoView = true;
					}
				}
            }
			if(IsAllowtoView)
			{
				// When access is denied, videoList stays empty but is still passed on.
				videoList = await myApiService.GetVideoList(VideoLReq);
				if (videoList == null)
				{
					// Setting Source to ErrorSource makes the catch show this message in an alert
					// rather than the generic toast.
					throw new Exception("Data Not Found")
					{
						Source = AppConstants.ErrorSource
					};
				}
			}
            // Logged for both free and paid outcomes, before navigation.
            _analyticsService.view_item(SelectedCat.VideoCatId, MasterClass.GetUserInfo().UserNameId);
            var navigationParameter = new Dictionary<string, object>
            {
                { "VideoCatData" , SelectedCat },
                { "VideoLReq" , VideoLReq },
                { "videoList" , videoList },
            };
			if(IsAllowtoView)
			{
                await Shell.Current.GoToAsync("/VideoListPage", navigationParameter);
            }
			else
			{
                await Shell.Current.GoToAsync("/PaymentPage", navigationParameter);
            }
			IsBusy = false;
		}
        catch (Exception ex)
        {
            IsBusy = false;
            if (ex.Source == AppConstants.ErrorSource)
            {
                await Shell.Current.DisplayAlert("Error!", ex.Message, "OK");
            }
            else
            {
                await MasterClass.ShowToast("Video List: Please try some time");
            }
        }
    }

}
