/*
 * Code-behind for a reusable content view; its constructor only loads the XAML layout.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace GalmeVo.Templates;

public partial class VItem : ContentView
{
	public VItem()
	{
		InitializeComponent();
	}
}
