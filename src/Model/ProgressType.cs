/*
 * Three kinds of progress: install, uninstall and RCU.
 */
namespace CWAInstaller.Model;

public enum ProgressType
{
    INSTALL,
    UNINSTALL,
    RCU
}
