using NormeDex.DTO;

namespace GalmeVo
{
    public partial class App : Application
    {
        public static RegisterReq? MyInfo1;
        private const int WindowWidth = 400;
        private const int WindowHeight = 300;

        public App()
        {
            InitializeComponent();
            MainPage = new AppShell();
		}
#if DEBUG || RELEASE
		protected override Window CreateWindow(IActivationState? activationState)
		{
			var window = base.CreateWindow(activationState);
			window.Width = 336;
            window.Height = 670;
			window.X = 1264;
			window.Y = 0;
			return window;
		}
#endif
	}
}
