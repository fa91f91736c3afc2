/*
 * A .NET MAUI ContentView whose content is defined in its paired XAML.
 */
using GalmeVo.Pages;

namespace GalmeVo.Templates;

using Microsoft.Maui.Controls;
using GalmeVo.Pages;

public partial class VideoCatItem : ContentView
{
	public VideoCatItem()
	{
		// This loads the XAML-declared children; without it, the view stays empty.
		InitializeComponent();
	}
}
