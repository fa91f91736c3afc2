/*
 * Contract for showing a toast message, returned as an awaitable Task.
 */
namespace GalmeVo
{
    public interface IMasterClass
    {
        Task ShowToast(string Message);
    }
}
