/*
 * Video detail screen. Navigation passes the chosen video under the "VideoDTO" query key, and the
 * view model shows its title at once, then replaces it with the details fetched from the API
 * service.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;
using NormeDex.DTO;
using GalmeVo.Services;

namespace GalmeVo.Pages;

public partial class VideoPageViewModel : BaseMVVM, IQueryAttributable
{
    private readonly IMyApiService myApiService;

    [ObservableProperty]
    private VideoDTO video;

    public VideoPageViewModel(IMyApiService myApiService)
    {
        this.myApiService = myApiService;
    }

    public async void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        try
        {
            IsBusy = true;
            // The query value becomes a VideoDTO through a JSON round trip; a missing key throws,
            // and the message goes to MasterClass.ShowToast.
            var selectedVideo = JsonConvert.DeserializeObject<VideoDTO>(JsonConvert.SerializeObject(query["VideoDTO"])) ?? new VideoDTO();
            this.Title = selectedVideo.VideoTitle;
            this.Video = await myApiService.GetDetailsOfVideo(selectedVideo.VideoId) ?? selectedVideo;
            this.Title = this.Video.VideoTitle;
        }
        catch (Exception ex)
        {
            await MasterClass.ShowToast(ex.Message);
        }
        finally
        {
            IsBusy = false;
        }
    }
}

public partial class VideoPage : ContentPage
{
    public VideoPage(VideoPageViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
