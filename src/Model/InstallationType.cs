/*
 * Chooses between an install run and an uninstall run.
 */
namespace CWAInstaller.Model
{
    public enum InstallationType
    {
        Install, Uninstall
    }
}
