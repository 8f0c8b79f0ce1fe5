/*
 * Add-on that carries a legal agreement, is marked third party and is offered only to admin users.
 * It is pre-selected when INSTALLMSTEAMSPLUGIN is a valid switch, when ADDLOCAL contains
 * MTOPBOOTSTRAPPERINSTALLER, or on upgrade when a LocalMachine registry value equals the expected
 * DLL name. Selecting it sets the Teams plugin checkbox flag in the shared initialization data.
 */
using CWAInstaller.Utility;
using CWAInstallerHelper;
using Microsoft.Win32;

namespace CWAInstaller.UI
{
    internal class MTOPBootStrapperInstaller : AddOnComponent
    {
        private InstallerInitilizationData _initializationData;
        public MTOPBootStrapperInstaller(InstallerInitilizationData initializationData)
        {
            this._initializationData = initializationData;
            this.Title = InstallerResources.Resources.MTOPTitle;
            this.Description = InstallerResources.Resources.Obrotro_MTOP_Description;
            // Runs the overridden checks, so _initializationData must already be set.
            this.IsSelectedForInstallation = IsValidCommandLineParam() || IsInstalled();
            this.Agreement = new AddOnAgreement(InstallerResources.Resources.MTOPTitle, InstallerResources.Resources.MTOPLegalText);
        }

        public override void SelectForInstallation()
        {
            this._initializationData.SetMsTeamsPluginInstallCheckBoxSelected(true);
        }

        public override bool IsValidCommandLineParam()
        {
            bool result = IsAddLocalComponentSwitchPresent("MTOPBOOTSTRAPPERINSTALLER");

            // Both operands are already evaluated, so the non-short-circuit | gives the same
            // result as ||.
            return (CommandLineParser.Instance.IsValidParamaeter("INSTALLMSTEAMSPLUGIN") |
                            result);
        }

        public override bool IsAvailable()
        {
            bool isUserAdmin = _initializationData.IsUserAdmin();

            CWA_InstallerHelper.WriteLogs(LogType.INFO, $"AddOnManager: IsMTOPAvailable(): UserAdmin - {isUserAdmin}");
            return isUserAdmin;
        }

        public override bool IsThirdParty()
        {
            return true;
        }

        public override bool IsInstalled()
        {
            bool isMTOPInstalled = false;
            RegistryKey regKey = Registry.LocalMachine.OpenSubKey(Constants.MTOP_REGKEY);
            if (regKey != null)
            {
                // The static Equals is null-safe: a missing value gives false. A non-string value
                // never equals the string name, and the string comparison is case-sensitive.
                if (Equals(regKey.GetValue(Constants.MTOP_REGKEY_NAME), Constants.MTOP_DLL_NAME))
                    isMTOPInstalled = true;

                regKey.Close();
            }

            // The registry is read on every call, but the result only counts during an upgrade.
            if (!_initializationData.IsUpgrade())
                return false;

            return isMTOPInstalled;
        }

    }
}
