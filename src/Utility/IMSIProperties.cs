/*
 * Contract to set and delete named string properties, singly or all together, and to read the
 * whole set back as a string.
 */
namespace CWAInstaller.Utility
{
    public interface IMSIProperties
    {
        string GetMSIProperties();

        void SetMsiProperty(string name, string value);

        string GetMsiExeProperties();

        void DeleteMSIProperty(string name);

        void DeleteMSIProperties();
    }
}
