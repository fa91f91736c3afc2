/*
 * Loads the video list page's XAML layout, then binds it to the view model passed into the
 * constructor.
 */
using Microsoft.Maui.Controls;

namespace GalmeVo.Pages;

public partial class VideoListPage : ContentPage
{
    public VideoListPage(VideoListPageViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
