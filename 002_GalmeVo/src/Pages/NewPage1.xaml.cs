/*
 * Code-behind for a page whose constructor only loads its XAML markup.
 */
namespace GalmeVo.Pages;

public partial class NewPage1 : ContentPage
{
	public NewPage1()
	{
		InitializeComponent();
	}
}
