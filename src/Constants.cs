/*
 * Shared names and paths: a registry key, value name and plug-in file name for one module, a
 * registry path and value name for a network provider, and two installer identifier strings.
 */
namespace CWAInstaller
{
    public class Constants
    {
        public const string CEBInstaller = "CEBInstaller";

        public static string MTOP_REGKEY = "SOFTWARE\\Obrotro\\ICA Client\\Engine\\Configuration\\Advanced\\Modules\\MicrosoftTeamsVDI";
        public static string MTOP_REGKEY_NAME = "DriverNameWin32";
        public static string MTOP_DLL_NAME = "MsTeamsPluginObrotro.dll";
        public static string SSON_REGKEY_NAME = "Name";
        public static string SSON_REGKEY = @"SYSTEM\CurrentControlSet\Services\PnSson\NetworkProvider";
        public const string browserInstallerCmdLineArg = "browserInstaller";
    }
}
