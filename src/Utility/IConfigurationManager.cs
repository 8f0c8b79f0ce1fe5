/*
 * Contract with a single initialization step that reports success as a bool.
 */
using System.Diagnostics.CodeAnalysis;
using UtilityDotNet;

namespace CWAInstaller.Utility
{
    public interface IConfigurationManager
    {
        bool Initialize();

    }
}
