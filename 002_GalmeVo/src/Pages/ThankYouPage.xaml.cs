/*
 * A thank-you page and its view model. The page receives the view model through its constructor
 * and binds to it, and the two generated commands send the shell either to the home route or to
 * the payment page under it.
 */
using System;
using System.Threading.Tasks;
using Colors = Microsoft.Maui.Graphics.Colors;
using Microsoft.Maui.Controls;
using Application = Microsoft.Maui.Controls.Application;
using Shell = Microsoft.Maui.Controls.Shell;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace GalmeVo.Pages;
public partial class ThankYouPageViewModel : BaseMVVM
{

    [RelayCommand]
    async Task GotoPaymentPage(object e)
    {
        await Shell.Current.GoToAsync("///HomePage/PaymentPage");
    }

    [RelayCommand]
    async Task GotoHome(object e)
    {
        await Shell.Current.GoToAsync("///HomePage");
    }
}

public partial class ThankYouPage : ContentPage
{
	public ThankYouPage(ThankYouPageViewModel viewModel)
	{
		InitializeComponent();
		this.BindingContext = viewModel;
    }
	protected override bool OnBackButtonPressed()
	{
        base.OnBackButtonPressed();
        // Returning false leaves the default back handling in place.
        return false;
    }
}
