using CWAInstaller.InstallerFlow;
using CWAInstaller.WinUI;
using Microsoft.UI.Xaml;

namespace CWAInstaller
{
    public partial class App : Application
    {
        private Window mainWindow;

        public App()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// MainWindow's constructor sets up WindowHelper; LoadUIPages then gives the window its root.
        /// </summary>
        protected override void OnLaunched(LaunchActivatedEventArgs args)
        {
            this.mainWindow = new MainWindow();
            LoadUIPages.GetInstance(this.mainWindow);
            this.mainWindow.Activate();
        }
    }
}
