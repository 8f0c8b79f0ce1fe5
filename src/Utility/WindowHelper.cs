/*
 * Singleton that sizes, centres, styles and guards the installer's main window through AppWindow
 * and Win32 calls. The first call with the main window captures its handle, sets a DPI-scaled
 * 640x400 fixed-size window, centres it in the monitor's work area, applies the dark title bar and
 * hooks closing. Pages then switch layout through GeneralWindowSize, ProgressWindowSize or
 * MessageWindowSize. GeneralWindowSize also records whether an operation is running and which
 * event to hold, which the closing handler reads. CenterWindowInMonitor is a separate static Win32
 * routine for any handle.
 */
using CWAInstaller.InstallerFlow;
using CWAInstallerHelper;
using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using PInvoke;
using System.Runtime.InteropServices;
using WinRT.Interop;

namespace CWAInstaller.Utility
{
    internal class WindowHelper
    {
        private static WindowHelper windowHelper = null;
        private static readonly object Instancelock = new object();
        private IntPtr hWnd = IntPtr.Zero;
        private AppWindow? appW;
        private OverlappedPresenter presenter;
        /// <summary>
        /// Set by GeneralWindowSize. While it is true, the closing handler cancels the close and
        /// shows a dialog instead.
        /// </summary>
        bool isProgressPage;
        /// <summary>
        /// Reset while the cannot-close dialog is shown and set again afterwards; used only when
        /// isProgressPage is true.
        /// </summary>
        ManualResetEvent manualEvent;
        ProgressType progressType;
        private WindowHelper(Microsoft.UI.Xaml.Window mainwindow)
        {
            this.hWnd = WindowNative.GetWindowHandle(mainwindow);
            var windowId = Win32Interop.GetWindowIdFromWindow(hWnd);
            this.appW = AppWindow.GetFromWindowId(windowId);
            mainwindow.ExtendsContentIntoTitleBar = false;

            if (this.appW != null)
            {
                // Sizing comes before centring because the centring below reads appW.Size.
                this.SetWindowSize(this.hWnd, 640, 400);
                // Nearest picks the monitor closest to the window even if the window is not on any
                // display.
                DisplayArea displayArea = DisplayArea.GetFromWindowId(windowId, DisplayAreaFallback.Nearest);
                if (displayArea != null)
                {
                    Windows.Graphics.PointInt32 CenteredPosition = appW.Position;
                    // Centred in the work area of the window's monitor. For a 1920x1040 area at
                    // 0,0 and a 960x600 window this gives 480,220.
                    CenteredPosition.X = displayArea.WorkArea.X + ((displayArea.WorkArea.Width - appW.Size.Width) / 2);
                    CenteredPosition.Y = displayArea.WorkArea.Y + ((displayArea.WorkArea.Height - appW.Size.Height) / 2);
                    appW.Move(CenteredPosition);
                }

                // Gives a fixed-size window that cannot be maximized but can be minimized, with
                // the system border and title bar.
                this.presenter = this.appW.Presenter as OverlappedPresenter;
                this.presenter.IsResizable = false;
                this.presenter.IsMaximizable = false;
                this.presenter.IsMinimizable = true;
                this.presenter.IsAlwaysOnTop = false;
                this.presenter.SetBorderAndTitleBar(true, true);
            }

            this.SetTitleBar(true);
            // Every close attempt, including the caption close button, goes through
            // ClosingInstallerWindow.
            this.appW.Closing += ClosingInstallerWindow;
        }

        private void SetTitleBar(bool darkTitleBar)
        {
            // Does nothing where title bar customization is unsupported. Dark uses teal shades
            // with white glyphs, light uses white with black glyphs, and both extend content into
            // the title bar.
            if (AppWindowTitleBar.IsCustomizationSupported() && appW != null)
            {
                if (darkTitleBar)
                {
                    appW.TitleBar.BackgroundColor = Windows.UI.Color.FromArgb(255, 0, 84, 99);
                    appW.TitleBar.ButtonBackgroundColor = Windows.UI.Color.FromArgb(255, 0, 84, 99);
                    appW.TitleBar.ButtonInactiveBackgroundColor = Windows.UI.Color.FromArgb(255, 5, 117, 138);
                    appW.TitleBar.ButtonHoverBackgroundColor = Colors.Teal;
                    appW.TitleBar.ButtonForegroundColor = Colors.White;
                    appW.TitleBar.ButtonHoverForegroundColor = Colors.White;
                }
                else
                {
                    appW.TitleBar.BackgroundColor = Colors.White;
                    appW.TitleBar.ButtonBackgroundColor = Colors.White;
                    appW.TitleBar.ButtonInactiveBackgroundColor = Colors.White;
                    appW.TitleBar.ButtonHoverBackgroundColor = Colors.WhiteSmoke;
                    appW.TitleBar.ButtonForegroundColor = Colors.Black;
                    appW.TitleBar.ButtonHoverForegroundColor = Colors.Black;
                }

                appW.TitleBar.ExtendsContentIntoTitleBar = true;
            }
        }

        /// <summary>
        /// args.Cancel is set before the first await because the handler returns to the caller at
        /// that await, and the close decision is read then. Reset blocks any thread waiting on
        /// manualEvent until Set runs after the dialog is dismissed.
        /// </summary>
        private async void ClosingInstallerWindow(AppWindow sender, AppWindowClosingEventArgs args)
        {
            if (!isProgressPage)
            {
                // Outside a progress page the close proceeds and the controller's exit runs.
                Controller.GetInstance().ExitInstance();
                return;
            }
            args.Cancel = true;
            //If the install/uninstall/rcu is in progress then we have to lock that event and wait until the event is completed
            CWA_InstallerHelper.WriteLogs(LogType.INFO, $"ClosingInstallWindows: Reseting the event.");
            manualEvent.Reset();
            // A progress type with no case here shows no dialog, but the event is still reset and
            // set.
            switch (progressType)
            {
                case ProgressType.INSTALL:
                    await LoadUIPages.GetInstance().ContentDialogAsync(InstallerResources.Resources.Cannot_Close, InstallerResources.Resources.Install_Progress);
                    break;
                case ProgressType.UNINSTALL:
                    await LoadUIPages.GetInstance().ContentDialogAsync(InstallerResources.Resources.Cannot_Close, InstallerResources.Resources.Uninstall_Progress);
                    break;
                case ProgressType.RCU:
                    await LoadUIPages.GetInstance().ContentDialogAsync(InstallerResources.Resources.Cannot_Close, InstallerResources.Resources.Cleanup_Progress);
                    break;
            }
            manualEvent.Set();
        }
        private WindowHelper()
        {

        }
        /// <summary>
        /// Double-checked locking: the outer test skips the lock once the instance exists, and the
        /// inner one stops two threads from both constructing it. Later calls ignore mainwindow.
        /// </summary>
        public static WindowHelper GetInstance(Microsoft.UI.Xaml.Window mainwindow)
        {
            if (windowHelper == null)
            {
                lock (Instancelock)
                {
                    if (windowHelper == null)
                    {
                        windowHelper = new WindowHelper(mainwindow);
                    }
                }
            }
            return windowHelper;
        }

        /// <summary>
        /// Returns the shared instance. If this runs before the window overload, it builds one with
        /// no window handle or AppWindow, and the window overload then returns that same instance.
        /// </summary>
        public static WindowHelper GetInstance()
        {
            if (windowHelper == null)
            {
                lock (Instancelock)
                {
                    if (windowHelper == null)
                    {
                        windowHelper = new WindowHelper();
                    }
                }
            }
            return windowHelper;
        }

        /// <summary>
        /// Calling with the defaults clears the progress state, so closing works normally again. It
        /// also restores the dark title bar after MessageWindowSize.
        /// </summary>
        public void GeneralWindowSize(bool isProgressPage = false, ManualResetEvent manualEvent = null, ProgressType progressType = ProgressType.INSTALL)
        {
            this.isProgressPage = isProgressPage;
            this.manualEvent = manualEvent;
            this.progressType = progressType;
            this.SetWindowSize(this.hWnd, 640, 400);
            this.SetTitleBar(true);
        }

        /// <summary>
        /// Hides the border and title bar but leaves the progress state and close handling
        /// unchanged.
        /// </summary>
        public void ProgressWindowSize()
        {
            this.SetWindowSize(this.hWnd, 640, 400);
            this.presenter.SetBorderAndTitleBar(false, false);
            this.appW.TitleBar.ExtendsContentIntoTitleBar = true;
        }

        /// <summary>
        /// Sizes are in device-independent pixels and are truncated to int before DPI scaling, so
        /// 640.9 becomes 640.
        /// </summary>
        public void MessageWindowSize(double width = 640, double height = 300)
        {
            this.SetTitleBar(false);
            this.SetWindowSize(this.hWnd, (int)width, (int)height);
        }


        public void MinimizeWindow()
        {
            this.presenter.Minimize();
        }

        /// <summary>
        /// 96 DPI is 100%. At 120 DPI the scale is 1.25, so 640x400 becomes 800x500. SWP_NOMOVE
        /// ignores the 0,0 position, and SWP_NOACTIVATE leaves focus where it is.
        /// </summary>
        private void SetWindowSize(IntPtr hwnd, int width, int height)
        {
            float dpi = PInvoke.User32.GetDpiForWindow(hwnd);
            float scale = dpi / 96;
            width = (int)(width * scale);
            height = (int)(height * scale);
            User32.SetWindowPos(hwnd, User32.SpecialWindowHandles.HWND_TOP, 0, 0, width, height,
                User32.SetWindowPosFlags.SWP_NOMOVE | User32.SetWindowPosFlags.SWP_NOACTIVATE);
        }

        /// <summary>
        /// Moves prc while keeping its width and height. Centring an 800x500 rect in a 0,0 to
        /// 1920,1040 area gives left 560 and top 270. Clipping instead clamps each edge into range:
        /// left 1500 with width 800 on a 1920-wide monitor becomes 1120. A rect wider than the
        /// monitor is aligned to its left edge, because Math.Max is applied last.
        /// </summary>
        private static void ClipOrCenterRectToMonitor(ref PInvoke.RECT prc, bool UseWorkArea, bool IsCenter)
        {
            PInvoke.RECT prcMonitor;
            int w = prc.right - prc.left;
            int h = prc.bottom - prc.top;

            IntPtr hMonitor;
            hMonitor = PInvoke.User32.MonitorFromRect(ref prc, User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);

            User32.MONITORINFO mi;
            mi = new PInvoke.User32.MONITORINFO();
            // GetMonitorInfo requires cbSize to be set to the structure size before the call.
            mi.cbSize = Marshal.SizeOf(mi);
            PInvoke.User32.GetMonitorInfo(hMonitor, ref mi);

            if (UseWorkArea)
            {
                prcMonitor = mi.rcWork;
            }
            else
            {
                prcMonitor = mi.rcMonitor;
            }

            if (IsCenter)
            {
                prc.left = prcMonitor.left + (prcMonitor.right - prcMonitor.left - w) / 2;
                prc.top = prcMonitor.top + (prcMonitor.bottom - prcMonitor.top - h) / 2;
                prc.right = prc.left + w;
                prc.bottom = prc.top + h;
            }
            else
            {
                prc.left = Math.Max(prcMonitor.left, Math.Min(prcMonitor.right - w, prc.left));
                prc.top = Math.Max(prcMonitor.top, Math.Min(prcMonitor.bottom - h, prc.top));
                prc.right = prc.left + w;
                prc.bottom = prc.top + h;
            }
        }

        /// <summary>
        /// Works on any handle, independently of the singleton instance.
        /// </summary>
        public static void CenterWindowInMonitor(IntPtr hwnd)
        {
            PInvoke.RECT prc;
            PInvoke.User32.GetWindowRect(hwnd, out prc);

            // make sure initial size fits in monitor work area
            ClipOrCenterRectToMonitor(ref prc, true, true);

            // SWP_NOSIZE ignores the 0,0 size and SWP_NOZORDER ignores HWND_TOP, so only the
            // position changes.
            PInvoke.User32.SetWindowPos(hwnd, User32.SpecialWindowHandles.HWND_TOP, prc.left, prc.top, 0, 0,
                User32.SetWindowPosFlags.SWP_NOZORDER | User32.SetWindowPosFlags.SWP_NOSIZE | User32.SetWindowPosFlags.SWP_NOACTIVATE);
        }
    }
}
