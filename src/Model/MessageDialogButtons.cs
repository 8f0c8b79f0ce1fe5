/*
 * Single message-dialog buttons: ok, cancel, reboot and retry.
 */
namespace CWAInstaller.Model
{
    public enum MessageDialogButtons
    {
        Ok,
        Cancel,
        Reboot,
        Retry
    }
}
