/*
 * Contract for hiding and showing the status bar on demand.
 */
namespace GalmeVo.Services
{
    public interface IStatusBar
    {
        void HideStatusBar();
        void ShowStatusBar();
    }
}
