/*
 * Loads a paged list of videos for one category into a bound collection. Shell navigation passes
 * in the category through ApplyQueryAttributes, which rebuilds the request, restarts at page 1,
 * clears the list and loads the first page. ThresholdEvent switches the request to append mode and
 * loads the next page. IsBusy stops overlapping loads, and CurrentPageNo advances only when a page
 * returns items.
 */
using System.Collections.ObjectModel;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using NormeDex.DTO;
using GalmeVo.Pages;
using GalmeVo.Services;
using Application = Microsoft.Maui.Controls.Application;
using Page = Microsoft.Maui.Controls.Page;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json;
using Shell = Microsoft.Maui.Controls.Shell;
using System.Reflection.Emit;

namespace GalmeVo.Pages;

public partial class VideoListPageViewModel : BaseMVVM, IQueryAttributable
{
    public ObservableCollection<VideoDTO> VideoList { get; } = new();

    [ObservableProperty]
    private bool isNoData;

    [ObservableProperty]
    private bool isNew;

    [ObservableProperty]
    private VideoListReq videoLReq;

    [ObservableProperty]
    private int batchSize = 10;

    [ObservableProperty]
    public int currentPageNo = 1;

    [ObservableProperty]
    private VideoCatDTO selectedVideoCatDTO;


    private readonly IMyApiService myApiService;
    public VideoListPageViewModel(IMyApiService myApiService)
    {
        this.myApiService = myApiService;
    }
    public async Task LoadData()
    {
        // A load that is already running wins, and this call returns without doing anything; the
        // busy flag set during navigation to the details page also blocks loads.
        if (IsBusy)
            return;

        IsBusy = true;
        IsNoData = false;
        try
        {
            this.Title = this.SelectedVideoCatDTO.CatTitle;
            this.VideoLReq.VideoCatId = this.SelectedVideoCatDTO.VideoCatId;
            this.VideoLReq.PageNo = this.CurrentPageNo;
            this.VideoLReq.PageSize= this.BatchSize;
            // In append mode, set by ThresholdEvent, the earlier pages stay in the list; otherwise
            // the new page replaces them.
            if (!this.VideoLReq.IsInfi)
            {
                VideoList.Clear();
            }
            var videoList = await myApiService.GetVideoList(this.VideoLReq);
            // An empty page in append mode ends quietly and leaves CurrentPageNo unchanged. For
            // example, after pages 1 and 2 have loaded CurrentPageNo is 3, and an empty page 3
            // keeps it at 3, so the next threshold asks for page 3 again.
            if (videoList.Count > 0)
            {
                foreach (var i in videoList)
                {
                    this.VideoList.Add(i);
                }
                this.CurrentPageNo += 1;
            }
            else if (!this.VideoLReq.IsInfi)
            {
                this.IsNoData = true;
                this.VideoList.Clear();
                await MasterClass.ShowToast("No Data Found");
            }
            IsBusy = false;
        }
        catch (Exception ex)
        {
            IsBusy = false;
            await MasterClass.ShowToast("Video List: Please try some time");
        }
    }
    [RelayCommand]
    async Task GoToVideoDetails(VideoDTO SelectedCat)
    {
        if (SelectedCat == null)
            return;

        IsBusy = true;
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("VideoDTO", SelectedCat);
        await Shell.Current.GoToAsync("/VideoPage", parameters);
        IsBusy = false;
    }
    [RelayCommand]
    async Task ThresholdEvent()
    {
        // Append mode makes LoadData keep the existing items and show no "No Data" toast when a
        // page comes back empty.
        this.VideoLReq.IsInfi = true;
        this.IsNoData = false;

        await this.LoadData();
    }
    public async void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        try
        {
            // Each query value is serialized to JSON and deserialized again to get a typed object,
            // whatever type it arrived as.
            this.SelectedVideoCatDTO = JsonConvert.DeserializeObject<VideoCatDTO>(JsonConvert.SerializeObject(query["VideoCatData"])) ?? new VideoCatDTO();
            var v1 = JsonConvert.DeserializeObject<VideoListReq>(JsonConvert.SerializeObject(query["VideoLReq"])) ?? new VideoListReq();
            var videoList = JsonConvert.DeserializeObject<List<VideoDTO>>(JsonConvert.SerializeObject(query["videoList"]));


            // The request is rebuilt and paging restarts at page 1 on every navigation to this
            // page, so the values from an earlier category do not carry over.
            this.VideoLReq = new VideoListReq();
            this.CurrentPageNo = 1;
            this.VideoLReq.VideoCatId = this.SelectedVideoCatDTO.VideoCatId;
            this.VideoLReq.PageNo = this.CurrentPageNo;
            this.VideoLReq.PageSize = BatchSize;
            this.VideoList.Clear();
            this.Title = this.SelectedVideoCatDTO.CatTitle;


            await this.LoadData();
        }
        catch (Exception ex)
        {
            MasterClass.ShowToast(ex.Message).Wait();
        }
    }
}
