/*
 * Three states a dialog can carry: warning, error or information.
 */
namespace CWAInstaller.Model
{
    public enum DialogState
    {
        Warning,
        Error,
        Information

    }
}
