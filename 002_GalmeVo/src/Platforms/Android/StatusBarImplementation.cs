/*
 * Android implementation of IStatusBar whose hide and show methods both have empty bodies.
 */
using Android.Content;
using Android.Views;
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
