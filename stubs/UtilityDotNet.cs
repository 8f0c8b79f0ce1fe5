// Stand-in for UtilityDotNet, the native utility assembly, which can't be had here.
// IPreserveXmlParser names these two types and calls nothing on them, so they are empty.
namespace UtilityDotNet
{
    public class RegistryKeyImportData
    {
    }

    public class RegistryValueImportData
    {
    }
}
