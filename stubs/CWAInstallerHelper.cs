// Stand-in for CWAInstallerHelper, the installer's native helper assembly, which can't be had here.
// It holds only what the built code calls: logging to a file in the temp folder, the App Protection
// checks read from the package's component list, and the initialization data, which takes the
// machine facts that the native helper would detect.
using System.IO;

namespace CWAInstallerHelper
{
    public enum LogType
    {
        INFO
    }

    public static class CWA_InstallerHelper
    {
        private static readonly object LogLock = new object();

        public static void WriteLogs(LogType type, string message)
        {
            lock (LogLock)
            {
                File.AppendAllText(Path.Combine(Path.GetTempPath(), "CWAInstaller.log"),
                    $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {type} {message}{Environment.NewLine}");
            }
        }

        public static bool ShowAppProtectionComponent(DataContextWrapper dataContext, InstallerInitilizationData initializationData)
        {
            return FindAppProtection(dataContext) != null;
        }

        /// <summary>
        /// The stand-in has no service to look at, so an installed App Protection counts as running.
        /// </summary>
        public static bool IsAppProtectionRunning(DataContextWrapper dataContext, InstallerInitilizationData initializationData)
        {
            var component = FindAppProtection(dataContext);
            return component != null && !string.IsNullOrEmpty(component.GetInstalledVersion());
        }

        private static ComponentWrapper FindAppProtection(DataContextWrapper dataContext)
        {
            return dataContext.GetComponentList().FirstOrDefault(x => x.GetID() == "AppProtection");
        }
    }

    public class ComponentWrapper
    {
        private readonly string id;
        private readonly string version;
        private readonly string installedVersion;

        /// <summary>
        /// An empty installed version means the component is not installed.
        /// </summary>
        public ComponentWrapper(string id, string version, string installedVersion = "")
        {
            this.id = id;
            this.version = version;
            this.installedVersion = installedVersion ?? string.Empty;
        }

        public string GetID()
        {
            return this.id;
        }

        public string GetVersion()
        {
            return this.version;
        }

        public string GetInstalledVersion()
        {
            return this.installedVersion;
        }
    }

    public class DataContextWrapper
    {
        private readonly List<ComponentWrapper> components;

        public DataContextWrapper(IEnumerable<ComponentWrapper> components)
        {
            this.components = components.ToList();
        }

        public List<ComponentWrapper> GetComponentList()
        {
            return this.components;
        }
    }

    public class InstallerInitilizationData
    {
        private readonly bool isUserAdmin;
        private readonly bool isSystemInDomain;
        private readonly bool isUpgrade;

        public InstallerInitilizationData(bool isUserAdmin, bool isSystemInDomain, bool isUpgrade)
        {
            this.isUserAdmin = isUserAdmin;
            this.isSystemInDomain = isSystemInDomain;
            this.isUpgrade = isUpgrade;
        }

        public bool AppPActiveInstallCheckBoxSelected { get; private set; }
        public bool AppPDormantInstall { get; private set; }
        public bool MsTeamsPluginInstallCheckBoxSelected { get; private set; }
        public bool SsonInstallCheckBoxSelected { get; private set; }

        public bool IsUserAdmin()
        {
            return this.isUserAdmin;
        }

        public bool IsSystemInDomain()
        {
            return this.isSystemInDomain;
        }

        public bool IsUpgrade()
        {
            return this.isUpgrade;
        }

        public void SetAppPActiveInstallCheckBoxSelected(bool value)
        {
            this.AppPActiveInstallCheckBoxSelected = value;
        }

        public void SetAppPDormantInstall(bool value)
        {
            this.AppPDormantInstall = value;
        }

        public void SetMsTeamsPluginInstallCheckBoxSelected(bool value)
        {
            this.MsTeamsPluginInstallCheckBoxSelected = value;
        }

        public void SetSsonInstallCheckBoxSelected(bool value)
        {
            this.SsonInstallCheckBoxSelected = value;
        }
    }
}
