using CommunityToolkit.Mvvm.ComponentModel;

namespace GalmeVo
{
    public partial class BaseMVVM : ObservableObject
    {
        [ObservableProperty]
        bool isBusy;
        [ObservableProperty]
        string title;
        public bool IsNotBusy => !IsBusy;
    }
}
