using System;
using System.Runtime.InteropServices;
using SentryCrashReportingHelper;

namespace CWAInstaller.Utility
{
    /// <summary>
    /// Native wrapper for SentryCrashReporting.AddBreadCrumb to be called from C++ DLLs (UtilityDotNet)
    /// This bridges the gap between the .NET Utility DLL and the .NET CWAInstaller where Sentry exists
    /// </summary>
    public static class SentryBreadcrumbNativeWrapper
    {
        // Native function pointer for C++ interop
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void AddBreadcrumbDelegate(IntPtr message, IntPtr category, int level);

        /// <summary>
        /// Held in a static field so the delegate is never garbage collected. Native code may call
        /// the pointer at any time, and a collected delegate would leave that pointer dangling.
        /// </summary>
        private static readonly AddBreadcrumbDelegate s_delegateInstance = AddBreadcrumbFromNative;

        /// <summary>
        /// Native callback from C++ DLLs to add breadcrumbs to Sentry
        /// </summary>
        /// <param name="message">Breadcrumb message</param>
        /// <param name="category">Breadcrumb category</param>
        /// <param name="level">Breadcrumb level (0-4)</param>
        private static void AddBreadcrumbFromNative(IntPtr message, IntPtr category, int level)
        {
            try
            {
                // The strings are read as null-terminated UTF-16, so native callers must pass wide
                // strings. A null pointer gives null, and the check below then skips the call.
                var messageStr = Marshal.PtrToStringUni(message);
                var categoryStr = Marshal.PtrToStringUni(category);
                
                // Skip empty messages
                if (string.IsNullOrEmpty(messageStr) || string.IsNullOrEmpty(categoryStr))
                {
                    return;
                }
                
                // Convert native level to .NET enum
                var breadcrumbLevel = level switch
                {
                    0 => SentryCrashReporting.BreadcrumbLevel.None,
                    1 => SentryCrashReporting.BreadcrumbLevel.Debug,
                    2 => SentryCrashReporting.BreadcrumbLevel.Info,
                    3 => SentryCrashReporting.BreadcrumbLevel.Warning,
                    4 => SentryCrashReporting.BreadcrumbLevel.Error,
                    _ => SentryCrashReporting.BreadcrumbLevel.Debug
                };
                
                SentryCrashReporting.AddBreadCrumb(messageStr, categoryStr, breadcrumbLevel);
            }
            catch (Exception)
            {
                // Suppress all exceptions - Sentry breadcrumbs should never break the application
            }
        }

        /// <summary>
        /// Gets the function pointer for native interop
        /// </summary>
        public static nint GetFunctionPointer()
        {
            // The returned pointer uses the Cdecl convention declared on the delegate type, and it
            // stays valid for as long as the process runs.
            return Marshal.GetFunctionPointerForDelegate(s_delegateInstance);
        }
    }
}
