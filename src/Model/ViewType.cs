/*
 * Six view kinds, from welcome and EULA to a message dialog.
 */
namespace CWAInstaller.Model;

public enum ViewType
{
    Welcome,
    Eula,
    AddOn,
    InstallationComplete,
    Progress,
    MessageDialog
}
