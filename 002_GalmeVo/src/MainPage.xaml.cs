/*
 * Code-behind for a counter page. The constructor turns on screen security protection after
 * building the XAML, and each click increments count, sets singular or plural button text and
 * announces it to screen readers.
 */
using Plugin.Maui.ScreenSecurity;

namespace GalmeVo
{
    public partial class MainPage : ContentPage
    {
        private int count = 0;

        public MainPage()
        {
            InitializeComponent();
            ScreenSecurity.Default.ActivateScreenSecurityProtection();
        }

        private void OnCounterClicked(object sender, EventArgs e)
        {
            count++;

            if (count == 1)
                CounterBtn.Text = $"Clicked {count} time";
            else
                CounterBtn.Text = $"Clicked {count} times";
            
            SemanticScreenReader.Announce(CounterBtn.Text);
        }
    }
}
