/*
 * Contract to save plugins for a given activity and install option.
 */
namespace CWAInstaller.Utility
{
    public interface IPreserveSettings
    {
        bool SavePlugins(IPreserveXmlParser.Activity RegActivity, IPreserveXmlParser.InstallOption installOption);
    }
}
