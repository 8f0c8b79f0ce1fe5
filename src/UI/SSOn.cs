/*
 * Single sign-on add-on, offered only when the user is an admin and the machine is in a domain. It
 * is pre-selected from the command line, or on upgrade when a registry value exists under
 * LocalMachine. Selecting it sets the SSON checkbox flag in the shared initialization data.
 */
using CWAInstaller.Utility;
using CWAInstallerHelper;
using Microsoft.Win32;

namespace CWAInstaller.UI
{
    internal class SSOn : AddOnComponent
    {
        private InstallerInitilizationData _initializationData;
        public SSOn(InstallerInitilizationData initializationData)
        {
            _initializationData = initializationData;
            this.Title = InstallerResources.Resources.Obrotro_SSON_Header;
            this.Description = InstallerResources.Resources.Obrotro_SSON_Description;
            // The overridden checks run here, so _initializationData must be assigned first.
            this.IsSelectedForInstallation = IsValidCommandLineParam() || IsInstalled();
            this.URL = InstallerResources.Resources.Know_More_SSON;
        }

        public override void SelectForInstallation()
        {
            this._initializationData.SetSsonInstallCheckBoxSelected(true);
        }

        public override bool IsValidCommandLineParam()
        {
            // An ADDLOCAL value containing SSON selects the add-on unless includesson overrides it
            // below.
            bool result = IsAddLocalComponentSwitchPresent("SSON");
            if (CommandLineParser.Instance.IsValidParamaeter("includesson"))
            {
                var includeSSONParam = string.Empty;
                CommandLineParser.Instance.GetParameterValue("includesson", out includeSSONParam);
                includeSSONParam = includeSSONParam.ToUpper();
                // Any includesson value other than FALSE, 0 or NO, in any letter case, selects the
                // add-on. For example, includesson=no gives false even when ADDLOCAL lists SSON.
                result = true;
                if (includeSSONParam.Equals("FALSE") || includeSSONParam.Equals("0") ||
                includeSSONParam.Equals("NO"))
                    result = false;
            }

            return result;
        }

        public override bool IsAvailable()
        {
            bool isAdmin = _initializationData.IsUserAdmin();
            bool isDomainMachine = _initializationData.IsSystemInDomain();

            CWA_InstallerHelper.WriteLogs(LogType.INFO, $"AddOnManager: IsSSONAllowed(): UserAdmin - {isAdmin}, System Domain - {isDomainMachine}");

            // Both conditions must hold; the non-short-circuit & changes nothing, because both
            // values are already computed.
            return (isAdmin & isDomainMachine);
        }

        public override bool IsInstalled()
        {
            bool isSSOnInstalled = false;

            RegistryKey regKey = Registry.LocalMachine.OpenSubKey(Constants.SSON_REGKEY);

            // Only the presence of the value matters, not its content.
            if (regKey != null && regKey.GetValue(Constants.SSON_REGKEY_NAME) != null)
            {
                isSSOnInstalled = true;
            }
            // The null-conditional call closes the key only when it was opened.
            regKey?.Close();

            if (!_initializationData.IsUpgrade())
                return false;

            return isSSOnInstalled;
        }

    }
}
