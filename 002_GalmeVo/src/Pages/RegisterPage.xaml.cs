/*
 * Builds the page's XAML-defined controls, then makes the constructor-supplied view model the
 * source for their bindings.
 */
namespace GalmeVo.Pages;

public partial class RegisterPage : ContentPage
{
	public RegisterPage(RegisterPageViewModel viewModel)
	{
		InitializeComponent();
		BindingContext = viewModel;
	}
}
