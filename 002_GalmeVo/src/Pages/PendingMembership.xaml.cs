/*
 * Sends a pending member either to the payment page or back home through Shell navigation, exposed
 * as generated relay commands on the view model the page sets as its binding context.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using System.Threading.Tasks;

namespace GalmeVo.Pages;

public partial class PendingMembershipViewModel : BaseMVVM
{
    [RelayCommand]
    private async Task GotoPaymentPage(object se)
    {
          // The absolute route rebuilds the Shell stack as HomePage with PaymentPage above it,
          // without animation.
          await Shell.Current.GoToAsync("///HomePage/PaymentPage", false);
    }
    [RelayCommand]
    private async Task GotoHome(object se)
    {
        await Shell.Current.GoToAsync("///HomePage", false);
    }
  
}
public partial class PendingMembership : ContentPage
{
    public PendingMembership(PendingMembershipViewModel viewModel)
    {		
        InitializeComponent();
        BindingContext = viewModel;
    }
}
