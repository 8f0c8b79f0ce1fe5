/*
 * Five named button combinations that a dialog can offer together.
 */
namespace CWAInstaller.Model
{
    public enum Buttons
    {
        YES_NO,
        OK_CANCEL,
        OK,
        REBOOT_CANCEL,
        RETRY_CANCEL
    }
}
