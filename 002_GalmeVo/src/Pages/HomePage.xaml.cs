/*
 * Home page that takes its view model through the constructor as its binding context and, on the
 * back button, shows a red snackbar asking the user to confirm exit.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using GalmeVo.Templates;

namespace GalmeVo.Pages;

public partial class HomePage : ContentPage
{
    private readonly HomeViewModel vm;

    public HomePage(HomeViewModel vm)
	{
		InitializeComponent();
        BindingContext = this.vm = vm;
    }

    
    protected override bool OnBackButtonPressed()
    {
        var snackbarOptions = new SnackbarOptions
        {
            BackgroundColor = Colors.Red,
            TextColor = Colors.White,
            ActionButtonTextColor = Colors.Yellow,
            CornerRadius = new CornerRadius(10),
        };

        Shell.Current.DisplaySnackbar("Are you sure you want to exit?", async () =>
        {
			Application.Current.Quit();

        }, "Yes",
                 duration: TimeSpan.FromSeconds(3),
                 visualOptions: snackbarOptions);
        // Returning true marks the back press as handled, so nothing else happens here; the app
        // quits only if Yes is tapped within the three seconds.
        return true;
    }
   
}
