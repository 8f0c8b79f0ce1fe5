/*
 * App protection add-on. It is pre-selected when the startappprotection switch is valid or, on
 * upgrade, when the helper reports it running. It is offered only when the helper says it is
 * supported and the packaged version is not already installed. Selecting it marks an active rather
 * than a dormant install in the shared initialization data.
 */
using CWAInstaller.Utility;
using CWAInstallerHelper;

namespace CWAInstaller.UI
{
    class AppProtection : AddOnComponent
    {
        private InstallerInitilizationData _initializationData;
        private DataContextWrapper _dataContext;
        public AppProtection(DataContextWrapper dataContext, InstallerInitilizationData initializationData)
        {
            _dataContext = dataContext;
            this._initializationData = initializationData;
            this.Title = InstallerResources.Resources.Obrotro_App_Protection_Header;
            this.Description = InstallerResources.Resources.Obrotro_App_Protection_Description;
            this.URL = InstallerResources.Resources.Know_More_AppProtection;
            // The overridden checks run inside the constructor, so both fields must be assigned
            // before this line.
            this.IsSelectedForInstallation = IsValidCommandLineParam() || IsInstalled();
        }

        public override void SelectForInstallation()
        {
            this._initializationData.SetAppPActiveInstallCheckBoxSelected(true);
            // Both flags are written so that an earlier dormant choice is cleared when the add-on
            // is selected.
            this._initializationData.SetAppPDormantInstall(false);
        }

        public override bool IsValidCommandLineParam()
        {
            return CommandLineParser.Instance.IsValidParamaeter("startappprotection");
        }

        public override bool IsAvailable()
        {
            bool isSupported = CWA_InstallerHelper.ShowAppProtectionComponent(_dataContext, _initializationData);

            var aPCompWrapper = _dataContext.GetComponentList().FirstOrDefault(x => x.GetID().Equals("AppProtection"));
            bool isCompPresentInSystem = false;

            if (aPCompWrapper != null)
                isCompPresentInSystem = aPCompWrapper.GetInstalledVersion() == aPCompWrapper.GetVersion();

            CWA_InstallerHelper.WriteLogs(LogType.INFO, $"AddOnManager: IsAppProtectionAvailable - {isSupported}, IsVersionAlreadyInstalled - {isCompPresentInSystem}");
            return isSupported && !isCompPresentInSystem;

        }

        public override bool IsInstalled()
        {
            // Only upgrades can report installed, so a fresh install never pre-selects from the
            // running check.
            if (!_initializationData.IsUpgrade())
                return false;

            return CWA_InstallerHelper.IsAppProtectionRunning(_dataContext, _initializationData);
        }
    }
}
