using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using GalmeVo.Services;

namespace GalmeVo.Platforms.Android
{
    public class StatusBarImplementation : IStatusBar
    {
        public void HideStatusBar()
        {
        }

        public void ShowStatusBar()
        {
        }
    }
}
