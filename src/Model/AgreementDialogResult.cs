/*
 * Two possible outcomes of an agreement dialog: accept or decline.
 */
namespace CWAInstaller.Model;

public enum AgreementDialogResult
{
    Accept, Decline
}
