/*
 * Two-value enum that marks a button as primary or secondary.
 */
namespace CWAInstaller.Model;

public enum ButtonType
{
    Primary, Secondary
}
