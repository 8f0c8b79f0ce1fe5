/*
 * Checks that breadcrumbs sent through the native function pointer exposed by
 * SentryBreadcrumbNativeWrapper reach SentryCrashReporting's in-memory list with the right level.
 * CallFromNative copies each string into unmanaged memory, invokes the pointer, and frees both
 * copies even if the call throws.
 */
using System.Runtime.InteropServices;
using CWAInstaller.Utility;
using SentryCrashReportingHelper;
using Xunit;
using static SentryCrashReportingHelper.SentryCrashReporting;

namespace CWAInstaller.Tests
{
    public class SentryBreadcrumbNativeWrapperTests
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void AddBreadcrumb(IntPtr message, IntPtr category, int level);

        /// <summary>
        /// Calls the pointer as native code would, with UTF-16 strings. Under Mono the delegate
        /// handed back is the wrapper's own, so it is invoked dynamically.
        /// </summary>
        private static void CallFromNative(string message, string category, int level)
        {
            var add = Marshal.GetDelegateForFunctionPointer(SentryBreadcrumbNativeWrapper.GetFunctionPointer(), typeof(AddBreadcrumb));
            IntPtr messagePtr = Marshal.StringToHGlobalUni(message);
            IntPtr categoryPtr = Marshal.StringToHGlobalUni(category);
            try
            {
                add.DynamicInvoke(messagePtr, categoryPtr, level);
            }
            finally
            {
                Marshal.FreeHGlobal(messagePtr);
                Marshal.FreeHGlobal(categoryPtr);
            }
        }

        [Fact]
        public void NativeBreadcrumbsArriveWithTheirLevel()
        {
            // The breadcrumb list is static and shared across tests, so only entries added after
            // this count are compared.
            int before = SentryCrashReporting.Breadcrumbs.Count;

            CallFromNative("Installing", "msi", 3);
            CallFromNative("Level out of range", "msi", 9);
            CallFromNative("", "msi", 2);

            // Level 3 maps to Warning, the out-of-range 9 falls back to Debug, and the call with
            // an empty message adds no breadcrumb at all.
            Assert.Equal(new[] { ("Installing", "msi", BreadcrumbLevel.Warning), ("Level out of range", "msi", BreadcrumbLevel.Debug) },
                SentryCrashReporting.Breadcrumbs.Skip(before));
        }
    }
}
