/*
 * Code-behind for a page that only loads its XAML-defined layout.
 */
namespace GalmeVo.Pages;

public partial class LogoutMessagePage : ContentPage
{
	public LogoutMessagePage()
	{
		InitializeComponent();
	}
}
