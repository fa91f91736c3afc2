/*
 * Analytics contract that AnalyticsService implements on Android by forwarding calls to Firebase.
 */
namespace GalmeVo.GoogleServices;

public interface IAnalyticsService
{
    void Log(string eventName);
    void setDefaultEventParameters(Dictionary<string, string> Param);
    void view_item(int VideoCatId, int UserID);
}
