/*
 * Keeps one Controller for the whole process, created on first request under a double-checked
 * lock. Its ExitInstance writes a line to the helper's log and then ends the WinUI application.
 */
using CWAInstallerHelper;
using Microsoft.UI.Xaml;

namespace CWAInstaller.InstallerFlow
{
    internal class Controller
    {
        private static Controller controller = null;
        private static readonly object Instancelock = new object();

        private Controller()
        {

        }

        public static Controller GetInstance()
        {
            // The unlocked check skips the lock once the instance exists. The check inside the
            // lock stops two threads that both saw null from each building one.
            if (controller == null)
            {
                lock (Instancelock)
                {
                    if (controller == null)
                    {
                        controller = new Controller();
                    }
                }
            }
            return controller;
        }

        public void ExitInstance()
        {
            CWA_InstallerHelper.WriteLogs(LogType.INFO, "Controller: ExitInstance - closing the installer.");
            Application.Current.Exit();
        }
    }
}
