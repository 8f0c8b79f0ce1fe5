/*
 * Five actions a button can trigger, from continuing to rebooting.
 */
namespace CWAInstaller.Model;

public enum ButtonAction
{
    Continue,
    Cancel,
    Install,
    Finish,
    Reboot
}
