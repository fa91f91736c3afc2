/*
 * Shared observable base for view models, where the generated IsBusy property also raises a change
 * notification for IsNotBusy.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace GalmeVo
{
    public partial class BaseMVVM : ObservableObject
    {
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsNotBusy))]
        bool isBusy;
        [ObservableProperty]
        string title;
        public bool IsNotBusy => !IsBusy;
    }
}
