/*
 * Code-behind that only loads this page's XAML markup and holds no logic.
 */
namespace GalmeVo.Pages;

public partial class LoginDeniedPage : ContentPage
{
	public LoginDeniedPage()
	{
		InitializeComponent();
	}
}
