// Stand-in for SentryCrashReportingHelper, the crash-reporting service's client, which can't be had
// here. It keeps the breadcrumbs in memory, where a caller can read them, and sends nothing.
namespace SentryCrashReportingHelper
{
    public static class SentryCrashReporting
    {
        public enum BreadcrumbLevel
        {
            None,
            Debug,
            Info,
            Warning,
            Error
        }

        private static readonly List<(string Message, string Category, BreadcrumbLevel Level)> breadcrumbs =
            new List<(string Message, string Category, BreadcrumbLevel Level)>();

        public static IReadOnlyList<(string Message, string Category, BreadcrumbLevel Level)> Breadcrumbs
        {
            get
            {
                lock (breadcrumbs)
                {
                    return breadcrumbs.ToList();
                }
            }
        }

        public static void AddBreadCrumb(string message, string category, BreadcrumbLevel level)
        {
            lock (breadcrumbs)
            {
                breadcrumbs.Add((message, category, level));
            }
        }
    }
}
