using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace CWAInstaller.InstallerFlow
{
    internal class LoadUIPages
    {
        private static LoadUIPages loadUIPages = null;
        private static readonly object Instancelock = new object();
        private Window mainWindow;
        private Frame rootFrame;

        /// <summary>
        /// MainWindow.xaml is an empty window, so it gets a Frame as its root, where pages load. A
        /// ContentDialog takes its XamlRoot from that frame.
        /// </summary>
        private LoadUIPages(Window mainWindow)
        {
            this.mainWindow = mainWindow;
            this.rootFrame = new Frame();
            this.mainWindow.Content = this.rootFrame;
        }

        private LoadUIPages()
        {

        }

        /// <summary>
        /// Double-checked lock so only the first caller's window is taken.
        /// </summary>
        public static LoadUIPages GetInstance(Window mainWindow)
        {
            if (loadUIPages == null)
            {
                lock (Instancelock)
                {
                    if (loadUIPages == null)
                    {
                        loadUIPages = new LoadUIPages(mainWindow);
                    }
                }
            }
            return loadUIPages;
        }

        public static LoadUIPages GetInstance()
        {
            if (loadUIPages == null)
            {
                lock (Instancelock)
                {
                    if (loadUIPages == null)
                    {
                        loadUIPages = new LoadUIPages();
                    }
                }
            }
            return loadUIPages;
        }

        /// <summary>
        /// Shows a notice with one close button on the main window and completes when it is dismissed.
        /// </summary>
        public async Task ContentDialogAsync(string title, string content)
        {
            ContentDialog dialog = new ContentDialog
            {
                Title = title,
                Content = content,
                CloseButtonText = InstallerResources.Resources.Ok_Button_Text,
                XamlRoot = this.rootFrame.XamlRoot
            };
            await dialog.ShowAsync();
        }
    }
}
