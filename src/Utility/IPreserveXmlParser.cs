/*
 * Contract for parsing a preserve XML string under a given install option, then exposing the
 * resulting registry key and value lists along with a backup key list. The nested enums name the
 * activity direction, the per-entry action, the install option and the registry hive, and
 * IPreserveSettings.SavePlugins takes the Activity and InstallOption values.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using UtilityDotNet;

namespace CWAInstaller.Utility
{
    public interface IPreserveXmlParser
    {
        public enum Activity { Import, Export };
        public enum ACTION { AddNew, TakefromSource, Delete, MergeValues, MergeValuesEx }
        public enum InstallOption { Install, Upgrade, Uninstall }
        /// <summary>
        /// Each Description repeats its member's name, so the name and the attribute give the same
        /// hive text.
        /// </summary>
        public enum HKey
        {
            [Description("HKEY_CLASSES_ROOT")]
            HKEY_CLASSES_ROOT,
            [Description("HKEY_CURRENT_USER")]
            HKEY_CURRENT_USER,
            [Description("HKEY_LOCAL_MACHINE")]
            HKEY_LOCAL_MACHINE,
            [Description("HKEY_USERS")]
            HKEY_USERS,
            [Description("HKEY_PERFORMANCE_DATA")]
            HKEY_PERFORMANCE_DATA,
            [Description("HKEY_CURRENT_CONFIG")]
            HKEY_CURRENT_CONFIG,
        }

        void ParsePreserveXML(string pString, InstallOption installOption);
        /// <summary>
        /// The ref parameter lets an implementation replace the caller's object rather than only
        /// change it.
        /// </summary>
        void ExtractHiveAndKeyName(ref RegistryKeyImportData pRegKeyInfo);
        List<RegistryValueImportData> RegistryValueInfo { get; }
        List<RegistryKeyImportData> RegistryKeyInfo { get; }
        List<RegistryKeyImportData> BackUpRegistryKeyInfo { get; }
    }
}
