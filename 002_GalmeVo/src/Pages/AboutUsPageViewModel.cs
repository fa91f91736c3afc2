/*
 * View model for the about page; it adds no state or behaviour of its own to BaseMVVM.
 */
using GalmeVo.Services;

namespace GalmeVo.Pages
{
    public class AboutUsPageViewModel : BaseMVVM 
    {
        public AboutUsPageViewModel() 
        {
        }
    }
}
