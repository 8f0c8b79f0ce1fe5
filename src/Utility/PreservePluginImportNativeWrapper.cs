using System;
using System.Runtime.InteropServices;
using CWAInstaller.InstallerFlow;
using CWAInstallerHelper;

namespace CWAInstaller.Utility
{
    /// <summary>
    /// Hosts the native-callable entry point that native code invokes when it is about to
    /// install a third-party plugin.
    /// 
    /// The delegate is declared for native callers as:
    ///   typedef void(__cdecl* PreservePluginImport)();
    /// The caller obtains this function pointer via GetFunctionPointer() below.
    /// </summary>
    public static class PreservePluginImportNativeWrapper
    {
        // Keep a static reference to the delegate so the GC does not collect the
        // marshalled thunk while native code still holds the pointer.
        private static readonly PreservePluginImportDelegate s_delegateInstance =
            new PreservePluginImportDelegate(InvokePreservePluginImport);

        /// <summary>
        /// Cdecl must match the native typedef; a mismatched convention corrupts the stack on
        /// return.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void PreservePluginImportDelegate();

        /// <summary>
        /// The actual work. Runs the import of the preserved third-party plugins
        /// in the currently running installer.
        /// </summary>
        private static void InvokePreservePluginImport()
        {
            // An exception escaping a reverse P/Invoke callback cannot be unwound through native
            // frames and terminates the process, so every failure ends here.
            try
            {
                CWA_InstallerHelper.WriteLogs(CWAInstallerHelper.LogType.Log,
                    "PreservePluginImportNativeWrapper: native callback invoked - running PreservePluginImport before third-party plugin install request.");

                // Runs synchronously on the native caller's thread, which waits until the import
                // finishes.
                Controller.GetInstance().PreservePluginImport();
            }
            catch (Exception ex)
            {
                // The error logger may itself throw, and this catch block is still inside the
                // thunk.
                try
                {
                    CWA_InstallerHelper.WriteLogs(CWAInstallerHelper.LogType.Error,
                        $"PreservePluginImportNativeWrapper: unexpected exception - {ex.Message}");
                }
                catch
                {
                    // Logging must never throw out through the native thunk.
                }
            }
        }

        /// <summary>
        /// Returns the address of the managed-native thunk that native callers can
        /// invoke via their PreservePluginImport delegate type.
        /// </summary>
        public static IntPtr GetFunctionPointer()
        {
            // The pointer stays valid only while s_delegateInstance is alive; being static
            // readonly, it lives for the app domain, so repeated calls hand out a usable address.
            return Marshal.GetFunctionPointerForDelegate(s_delegateInstance);
        }
    }
}
