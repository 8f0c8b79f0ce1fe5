/*
 * Loads a native branding library once through a lazily created single instance, binds its
 * "GetImage" and "UpdatePinProperty" exports to managed delegates, and exposes them as icon lookup
 * and a window pin-property update. Init must succeed first; until then GetImage returns null and
 * UpdatePinProperty returns -1. SetTaskBarIcon combines both: it fetches the image chosen by
 * CWA_CoreBrandingIcon at 32 and 128 pixels, sets them as the window's small and big icons, then
 * passes the process name to the pin export.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace CWAInstaller.Utility
{
    public class InstallerBrandingHelper
    {
        /// <summary>
        /// Image type passed to GetImage by SetTaskBarIcon; it stays 0 unless assigned elsewhere.
        /// </summary>
        public static int CWA_CoreBrandingIcon;

        /// <summary>
        /// WM_SETICON takes ICON_SMALL or ICON_BIG as wParam to pick which icon slot lParam fills.
        /// </summary>
        private const uint WM_SETICON = 0x0080;
        private const int ICON_SMALL = 0;
        private const int ICON_BIG = 1;

        /// <summary>
        /// A nonzero handle together with a bound GetImage delegate marks the library as
        /// initialized.
        /// </summary>
        private nint _hObrotroBrandHelper;
        private GetImageHandler? _PtrGetImageHandler;
        private UpdatePinPropertyHandler? _PtrUpdatePinProperty;

        /// <summary>
        /// Both delegate signatures must match the native exports exactly; Unicode makes the string
        /// argument marshal as UTF-16.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private delegate nint GetImageHandler(int imageType, int cx, int cy);

        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private delegate int UpdatePinPropertyHandler(nint hWnd, string strAppUserModelID);

        private static InstallerBrandingHelper? _ClassInstance = null;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern nint SendMessage(nint hWnd, uint Msg, int wParam, nint lParam);

        private InstallerBrandingHelper()
        {
            _hObrotroBrandHelper = nint.Zero;
        }

        private bool IntializeBrandingUILibrary(string path)
        {
            // After one success, later calls return true at once and ignore their path argument.
            if (_hObrotroBrandHelper != nint.Zero && _PtrGetImageHandler != null)
                return true;

            bool result = false;
            try
            {
                _hObrotroBrandHelper = BrandingHelper.BrandingHelper.GetBrandingDLLHandle(path);

                if (_hObrotroBrandHelper != nint.Zero)
                {
                    nint ptrGetImageAddress = BrandingHelper.BrandingHelper.GetProcAddress(_hObrotroBrandHelper, "GetImage");
                    nint ptrUpdatePinProperty = BrandingHelper.BrandingHelper.GetProcAddress(_hObrotroBrandHelper, "UpdatePinProperty");

                    // Both exports are required; if either is missing, neither delegate is
                    // assigned, so the early return above fails and the next Init loads the handle
                    // again.
                    if ((ptrGetImageAddress != nint.Zero) && (ptrUpdatePinProperty != nint.Zero))
                    {
                        _PtrGetImageHandler = (GetImageHandler)Marshal.GetDelegateForFunctionPointer(ptrGetImageAddress, typeof(GetImageHandler));
                        _PtrUpdatePinProperty = (UpdatePinPropertyHandler)Marshal.GetDelegateForFunctionPointer(ptrUpdatePinProperty, typeof(UpdatePinPropertyHandler));
                        result = true;
                    }
                }
            }
            catch { }

            // Any exception while loading or binding leaves the result false.
            return result;
        }

        public static InstallerBrandingHelper GetInstallerBrandingHelper()
        {
            if (_ClassInstance == null)
            {
                _ClassInstance = new InstallerBrandingHelper();
            }
            return _ClassInstance;
        }

        public bool Init(string path = "")
        {
            return IntializeBrandingUILibrary(path);
        }

        public Icon? GetImage(int imageType, int cx = 0, int cy = 0)
        {
            Icon? handle = null;

            if (_PtrGetImageHandler != null)
            {
                nint ptr = _PtrGetImageHandler(imageType, cx, cy);
                handle = Icon.FromHandle(ptr);
            }

            return handle;
        }

        public int UpdatePinProperty(nint hWnd, string strAppUserModelID)
        {
            // -1 is returned only when the export was never bound.
            int result = -1;

            if (_PtrUpdatePinProperty != null)
            {
                result = _PtrUpdatePinProperty(hWnd, strAppUserModelID);
            }

            return result;
        }

        public void SetTaskBarIcon(nint hWnd)
        {
            try
            {
                Icon? smallIcon = GetImage(CWA_CoreBrandingIcon, 32, 32);
                Icon? bigIcon = GetImage(CWA_CoreBrandingIcon, 128, 128);

                if (hWnd != nint.Zero)
                {
                    // If GetImage is unbound the icons are null, this throws, and the catch makes
                    // the whole call do nothing.
                    SendMessage(hWnd, WM_SETICON, ICON_SMALL, smallIcon!.Handle);
                    SendMessage(hWnd, WM_SETICON, ICON_BIG, bigIcon!.Handle);
                    // The current process name is passed to the native export as the app user
                    // model ID.
                    UpdatePinProperty(hWnd, System.Diagnostics.Process.GetCurrentProcess().ProcessName);
                }
            }
            catch (Exception) { }
        }
    }
}
