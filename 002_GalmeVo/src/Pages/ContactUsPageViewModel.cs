/*
 * An empty view model, so only BaseMVVM's members can be bound.
 */
namespace GalmeVo.Pages
{
    public class ContactUsPageViewModel : BaseMVVM
    {
    }
}
