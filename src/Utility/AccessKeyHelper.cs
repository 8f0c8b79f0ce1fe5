/*
 * Maps each add-on's localized title to a one-letter access key. Equal titles would throw when the
 * static dictionary is built.
 */
namespace CWAInstaller.Utility
{
    public class AccessKeyHelper
    {
        public static Dictionary<string, string> AcessKeys = new Dictionary<string, string>
        {
            { InstallerResources.Resources.Obrotro_App_Protection_Header, "A"},
            { InstallerResources.Resources.MTOPTitle, "M" },
            { InstallerResources.Resources.Obrotro_SSON_Header, "S" },
        };
    }
}
