/*
 * A single shared instance captures the HKLM key named by OBROTRO_REGISTRY_PATH before and after
 * an install and compares the two captures into a diff. It then replays that diff under the key
 * named by BACKUP_REGISTRY_PATH and exports it to a caller-given file. Later it can revert the
 * diff from the backup key, using either the diff held in memory or one loaded from a binary or
 * text file. The two snapshot fields and the diff field are the shared state:
 * TakePreInstallSnapshot must run before TakePostInstallSnapshotAndCreateDiff, or no diff is
 * built. Each public method logs exceptions instead of throwing, so callers get no failure signal.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using CWAInstallerHelper;
using RegistrySnapshotDotNet;
using RegistryDiffDotNet;
using RegistrySnapshotUtilsDotNet;

namespace CWAInstaller.Utility
{
    /// <summary>
    /// Manages registry snapshots and diffs for vendor registry changes during installation
    /// </summary>
    public class RegistrySnapshotManager
    {
        /// <summary>
        /// Null until the first read of Instance, which creates it and keeps it for the life of the
        /// process.
        /// </summary>
        private static RegistrySnapshotManager _instance;
        /// <summary>
        /// Serializes only the creation of the instance; the snapshot, diff and revert methods take
        /// no lock.
        /// </summary>
        private static readonly object _lock = new object();
        
        /// <summary>
        /// Replaced on every TakePreInstallSnapshot call and compared against the post-install
        /// capture.
        /// </summary>
        private RegistrySnapshotWrapper _preInstallSnapshot;
        /// <summary>
        /// Serves as the right-hand side of Compare and is also the object whose ApplyDiffTo writes
        /// into the backup key.
        /// </summary>
        private RegistrySnapshotWrapper _postInstallSnapshot;
        /// <summary>
        /// Set only when a valid pre-install snapshot exists at post-install time, and nulled by
        /// Cleanup. A null value or one without changes makes the export, summary and in-memory
        /// revert calls do nothing.
        /// </summary>
        private RegistryDiffWrapper _installDiff;
        
        /// <summary>
        /// Both paths are relative to HKEY_LOCAL_MACHINE; each method passes that root handle along
        /// with them.
        /// </summary>
        private const string OBROTRO_REGISTRY_PATH = @"Software\Obrotro";
        private const string BACKUP_REGISTRY_PATH = @"Software\Wow6432Node\Obrotro";
        
        /// <summary>
        /// A private constructor forces every caller through Instance, so all callers share the
        /// same snapshot and diff fields.
        /// </summary>
        private RegistrySnapshotManager() { }
        
        public static RegistrySnapshotManager Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists. The inner check stops a
                // second thread that also saw null from creating a second instance after the first
                // one releases the lock.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                            _instance = new RegistrySnapshotManager();
                    }
                }
                return _instance;
            }
        }
        
        /// <summary>
        /// Initialize the registry snapshot manager for uninstallation by loading native DLLs
        /// This ensures the DLLs are locked in memory to prevent deletion during uninstall
        /// </summary>
        public void InitializeForUninstall()
        {
            try
            {
                CWA_InstallerHelper.WriteLogs(LogType.FileLog, 
                    "RegistrySnapshotManager: InitializeForUninstall - Loading native DLLs to prevent deletion during uninstall");
                
                // Initialize a dummy snapshot object to force loading of native DLLs
                // This ensures DLLs are locked in memory and cannot be deleted during uninstall
                var dummySnapshot = new RegistrySnapshotWrapper();
                // Neither local is used again; only constructing them matters here. If either
                // constructor throws, the failure is logged and the method returns normally.
                var dummyDiff = new RegistryDiffWrapper();
                
                CWA_InstallerHelper.WriteLogs(LogType.FileLog, 
                    "RegistrySnapshotManager: Native DLLs successfully loaded and locked in memory");
            }
            catch (Exception ex)
            {
                CWA_InstallerHelper.WriteLogs(LogType.ErrorLog, 
                    "RegistrySnapshotManager: Failed to initialize for uninstall: " + ex.Message);
            }
        }
        
        /// <summary>
        /// Take a snapshot of the vendor registry before installation
        /// </summary>
        public void TakePreInstallSnapshot()
        {
            try
            {
                CWA_InstallerHelper.WriteLogs(LogType.FileLog, "RegistrySnapshotManager: Taking pre-install snapshot of Software\\Obrotro registry");
                
                // The field is assigned before TakeSnapshot runs. If the capture throws, the field
                // holds an uncaptured wrapper, and only the later IsValid check decides whether it
                // is compared.
                _preInstallSnapshot = new RegistrySnapshotWrapper();
                // Captures HKLM\Software\Obrotro with the third argument set to true. The
                // post-install snapshot passes the same arguments, so the two captures can be
                // compared like for like.
                _preInstallSnapshot.TakeSnapshot(Registry.LocalMachine.Handle.DangerousGetHandle(), OBROTRO_REGISTRY_PATH, true);
                
                CWA_InstallerHelper.WriteLogs(LogType.FileLog, "RegistrySnapshotManager: Pre-install snapshot completed successfully");
            }
            catch (Exception ex)
            {
                CWA_InstallerHelper.WriteLogs(LogType.ErrorLog, "RegistrySnapshotManager: Failed to take pre-install snapshot: " + ex.Message);
            }
        }
        
        /// <summary>
        /// Take a snapshot after installation and create diff
        /// </summary>
        public void TakePostInstallSnapshotAndCreateDiff(string diffFilePath)
        {
            try
            {
                CWA_InstallerHelper.WriteLogs(LogType.FileLog, "RegistrySnapshotManager: Taking post-install snapshot of Software\\Obrotro registry");
                
                // The post-install capture is taken even when no pre-install snapshot exists; in
                // that case it is simply not compared.
                _postInstallSnapshot = new RegistrySnapshotWrapper();
                _postInstallSnapshot.TakeSnapshot(Registry.LocalMachine.Handle.DangerousGetHandle(), OBROTRO_REGISTRY_PATH, true);
                
                // The null test covers TakePreInstallSnapshot never having run. IsValid covers a
                // wrapper whose capture did not complete.
                if (_preInstallSnapshot != null && _preInstallSnapshot.IsValid())
                {
                    CWA_InstallerHelper.WriteLogs(LogType.FileLog, "RegistrySnapshotManager: Creating diff between pre and post install snapshots");
                    
                    // The diff runs from pre to post, so it describes what the install added,
                    // changed or removed under Software\Obrotro. Apply and revert both use this
                    // direction.
                    _installDiff = _preInstallSnapshot.Compare(_postInstallSnapshot);
                    
                    // When Compare finds no changes, _installDiff is still stored, but apply and
                    // export are skipped. Every later HasChanges guard also treats this diff as
                    // empty.
                    if (_installDiff.HasChanges())
                    {
                        // ApplyDiffToBackupLocation catches its own exceptions, so a failed apply
                        // does not stop the export that follows it.
                        CWA_InstallerHelper.WriteLogs(LogType.FileLog, $"RegistrySnapshotManager: Registry diff created with {_installDiff.GetTotalChanges()} total changes");
                        
                        // Apply the diff to the backup location
                        ApplyDiffToBackupLocation();

                        // Optional Export for debugging purposes
                        ExportDiffToFile(diffFilePath);
                    }
                    else
                    {
                        CWA_InstallerHelper.WriteLogs(LogType.FileLog, "RegistrySnapshotManager: No registry changes detected between snapshots");
                    }
                }
                else
                {
                    // _installDiff is left untouched on this path, so a diff from an earlier
                    // successful call stays in place for revert and summary.
                    CWA_InstallerHelper.WriteLogs(LogType.WarningLog, "RegistrySnapshotManager: Pre-install snapshot is not available, cannot create diff");
                }
            }
            catch (Exception ex)
            {
                CWA_InstallerHelper.WriteLogs(LogType.ErrorLog, "RegistrySnapshotManager: Failed to take post-install snapshot and create diff: " + ex.Message);
            }
        }
        
        /// <summary>
        /// Apply the registry diff to the backup location
        /// </summary>
        private void ApplyDiffToBackupLocation()
        {
            // Reached only from TakePostInstallSnapshotAndCreateDiff after _postInstallSnapshot
            // has been assigned, and the ApplyDiffTo call depends on that. The _installDiff test
            // repeats the caller's own check.
            try
            {
                // The changes recorded under Software\Obrotro are replayed under
                // Software\Wow6432Node\Obrotro. That key is where the registry view seen by
                // 32-bit processes stores the same data.
                if (_installDiff != null && _installDiff.HasChanges())
                {
                    CWA_InstallerHelper.WriteLogs(LogType.FileLog, $"RegistrySnapshotManager: Applying {_installDiff.GetTotalChanges()} registry changes to backup location: {BACKUP_REGISTRY_PATH}");
                    
                    // Apply the diff to the backup registry location
                    _postInstallSnapshot.ApplyDiffTo(Registry.LocalMachine.Handle.DangerousGetHandle(), BACKUP_REGISTRY_PATH, _installDiff, false);
                    CWA_InstallerHelper.WriteLogs(LogType.FileLog, "RegistrySnapshotManager: Successfully applied registry changes to backup location");
                }
            }
            catch (Exception ex)
            {
                // The failure is logged and swallowed, so the backup key may hold only part of the
                // changes while the install flow carries on.
                CWA_InstallerHelper.WriteLogs(LogType.ErrorLog, "RegistrySnapshotManager: Failed to apply diff to backup location: " + ex.Message);
            }
        }
        
        /// <summary>
        /// Export the diff to a file for debugging purposes
        /// </summary>
        private void ExportDiffToFile(string diffFilePath)
        {
            try
            {
                // This method only forwards to ExportDiffToBinaryFile behind the same guard. The
                // inner method catches export errors itself, so this catch is reached only if the
                // guard throws.
                if (_installDiff != null && _installDiff.HasChanges())
                {
                    ExportDiffToBinaryFile(diffFilePath);
                }
            }
            catch (Exception ex)
            {
                CWA_InstallerHelper.WriteLogs(LogType.ErrorLog, "RegistrySnapshotManager: Failed to export diff to files: " + ex.Message);
            }
        }
        
        /// <summary>
        /// Export the diff to a binary file for debugging purposes
        /// </summary>
        private void ExportDiffToBinaryFile(string diffFilePath)
        {
            try
            {
                if (_installDiff != null && _installDiff.HasChanges())
                {
                    CWA_InstallerHelper.WriteLogs(LogType.FileLog, "RegistrySnapshotManager: Exporting registry diff to binary file: " + diffFilePath);
                    // diffFilePath arrives unchanged from TakePostInstallSnapshotAndCreateDiff.
                    // RevertRegistryChangesFromFile loads a diff file with ImportFromFile, so a
                    // file written here lets a later process revert without this instance's
                    // in-memory diff.
                    _installDiff.ExportToFile(diffFilePath);
                    CWA_InstallerHelper.WriteLogs(LogType.FileLog, "RegistrySnapshotManager: Registry diff exported successfully to binary file: " + diffFilePath);
                }
            }
            catch (Exception ex)
            {
                CWA_InstallerHelper.WriteLogs(LogType.ErrorLog, "RegistrySnapshotManager: Failed to export diff to binary file: " + ex.Message);
            }
        }
        
        /// <summary>
        /// Export the diff to a text file for debugging purposes
        /// </summary>
        private void ExportDiffToTextFile()
        {
            try
            {
                if (_installDiff != null && _installDiff.HasChanges())
                {
                    // The text export goes to the helper's log directory under a fixed file name,
                    // so every export targets the same path. That path is a matching input for
                    // RevertRegistryChangesFromTextFile.
                    string tempPath = CWA_InstallerHelper.GetLogDirectoryPath();
                    string textDiffPath = Path.Combine(tempPath, "CWA_Install_Registry_Changes.txt");
                    
                    CWA_InstallerHelper.WriteLogs(LogType.FileLog, "RegistrySnapshotManager: Exporting registry diff to text file: " + textDiffPath);
                    _installDiff.ExportToTextFile(textDiffPath);
                    CWA_InstallerHelper.WriteLogs(LogType.FileLog, "RegistrySnapshotManager: Registry diff exported successfully to text file: " + textDiffPath);
                }
            }
            catch (Exception ex)
            {
                CWA_InstallerHelper.WriteLogs(LogType.ErrorLog, "RegistrySnapshotManager: Failed to export diff to text file: " + ex.Message);
            }
        }
        
        /// <summary>
        /// Get a summary of the registry changes
        /// </summary>
        public string GetDiffSummary()
        {
            try
            {
                if (_installDiff != null && _installDiff.HasChanges())
                {
                    // ToText describes the in-memory diff; nothing is read from the registry here.
                    return _installDiff.ToText();
                }
                // Callers can tell "no diff", "diff text" and "failure" apart only by the returned
                // string, because exceptions are logged and never rethrown.
                return "No registry changes detected.";
            }
            catch (Exception ex)
            {
                CWA_InstallerHelper.WriteLogs(LogType.ErrorLog, "RegistrySnapshotManager: Failed to get diff summary: " + ex.Message);
                return "Error retrieving diff summary.";
            }
        }
        
        /// <summary>
        /// Revert registry changes from the backup location
        /// </summary>
        public void RevertRegistryChanges()
        {
            try
            {
                // Works only in the same process after a post-install diff with changes. After
                // Cleanup, or in a new process, _installDiff is null and the method just logs that
                // there is nothing to revert.
                if (_installDiff != null && _installDiff.HasChanges())
                {
                    CWA_InstallerHelper.WriteLogs(LogType.FileLog, "RegistrySnapshotManager: Reverting registry changes from backup location: Software\\Wow6432Node\\Obrotro");
                    
                    // Revert the changes from the backup location
                    SnapshotUtils.RevertDiff(Registry.LocalMachine.Handle.DangerousGetHandle(), BACKUP_REGISTRY_PATH, _installDiff);
                    
                    CWA_InstallerHelper.WriteLogs(LogType.FileLog, "RegistrySnapshotManager: Registry changes reverted successfully from backup location");
                }
                else
                {
                    CWA_InstallerHelper.WriteLogs(LogType.FileLog, "RegistrySnapshotManager: No registry changes to revert");
                }
            }
            catch (Exception ex)
            {
                CWA_InstallerHelper.WriteLogs(LogType.ErrorLog, "RegistrySnapshotManager: Failed to revert registry changes: " + ex.Message);
            }
        }
        
        /// <summary>
        /// Revert registry changes using an external diff file
        /// </summary>
        public void RevertRegistryChangesFromFile(string diffFilePath)
        {
            try
            {
                // A missing path or file is logged as an error and returns early without throwing,
                // so the caller cannot tell this case apart from a successful revert.
                if (string.IsNullOrEmpty(diffFilePath))
                {
                    CWA_InstallerHelper.WriteLogs(LogType.ErrorLog, "RegistrySnapshotManager: Diff file path is null or empty");
                    return;
                }

                if (!System.IO.File.Exists(diffFilePath))
                {
                    CWA_InstallerHelper.WriteLogs(LogType.ErrorLog, "RegistrySnapshotManager: Diff file not found at " + diffFilePath);
                    return;
                }

                CWA_InstallerHelper.WriteLogs(LogType.FileLog, $"RegistrySnapshotManager: Loading registry diff from file: {diffFilePath}");
                
                // Load the diff from the external file
                var externalDiff = new RegistryDiffWrapper();
                // The diff is built from the file alone and does not touch _installDiff, so this
                // works without any snapshot taken by this instance. An unreadable file throws
                // into the catch below.
                externalDiff.ImportFromFile(diffFilePath);
                
                // An imported diff with no changes is logged as information and reverts nothing.
                if (externalDiff.HasChanges())
                {
                    CWA_InstallerHelper.WriteLogs(LogType.FileLog, $"RegistrySnapshotManager: Reverting {externalDiff.GetTotalChanges()} registry changes from file to backup location: {BACKUP_REGISTRY_PATH}");
                    
                    // Revert the changes from the backup location
                    SnapshotUtils.RevertDiff(Registry.LocalMachine.Handle.DangerousGetHandle(), BACKUP_REGISTRY_PATH, externalDiff);
                    
                    CWA_InstallerHelper.WriteLogs(LogType.FileLog, $"RegistrySnapshotManager: Registry changes from file {diffFilePath} reverted successfully from backup location");
                }
                else
                {
                    CWA_InstallerHelper.WriteLogs(LogType.FileLog, $"RegistrySnapshotManager: No registry changes found in diff file {diffFilePath} to revert");
                }
            }
            catch (Exception ex)
            {
                CWA_InstallerHelper.WriteLogs(LogType.ErrorLog, $"RegistrySnapshotManager: Failed to revert registry changes from file {diffFilePath}: {ex.Message}");
            }
        }
        
        /// <summary>
        /// Revert registry changes using an external text diff file
        /// </summary>
        public void RevertRegistryChangesFromTextFile(string textDiffFilePath)
        {
            try
            {
                if (string.IsNullOrEmpty(textDiffFilePath))
                {
                    CWA_InstallerHelper.WriteLogs(LogType.ErrorLog, "RegistrySnapshotManager: Text diff file path is null or empty");
                    return;
                }

                if (!System.IO.File.Exists(textDiffFilePath))
                {
                    CWA_InstallerHelper.WriteLogs(LogType.ErrorLog, "RegistrySnapshotManager: Text diff file not found at " + textDiffFilePath);
                    return;
                }

                CWA_InstallerHelper.WriteLogs(LogType.FileLog, "RegistrySnapshotManager: Loading registry diff from text file: " + textDiffFilePath);
                
                // Load the diff from the external text file
                var externalDiff = new RegistryDiffWrapper();
                // Same flow as the binary variant; only the import format differs.
                externalDiff.ImportFromTextFile(textDiffFilePath);
                
                if (externalDiff.HasChanges())
                {
                    CWA_InstallerHelper.WriteLogs(LogType.FileLog, $"RegistrySnapshotManager: Reverting {externalDiff.GetTotalChanges()} registry changes from text file to backup location: {BACKUP_REGISTRY_PATH}");
                    
                    // Revert the changes from the backup location
                    SnapshotUtils.RevertDiff(Registry.LocalMachine.Handle.DangerousGetHandle(), BACKUP_REGISTRY_PATH, externalDiff);
                    
                    CWA_InstallerHelper.WriteLogs(LogType.FileLog, $"RegistrySnapshotManager: Registry changes from text file {textDiffFilePath} reverted successfully from backup location");
                }
                else
                {
                    CWA_InstallerHelper.WriteLogs(LogType.FileLog, $"RegistrySnapshotManager: No registry changes found in text diff file {textDiffFilePath} to revert");
                }
            }
            catch (Exception ex)
            {
                CWA_InstallerHelper.WriteLogs(LogType.ErrorLog, $"RegistrySnapshotManager: Failed to revert registry changes from text file {textDiffFilePath}: {ex.Message}");
            }
        }
        
        /// <summary>
        /// Cleanup resources
        /// </summary>
        public void Cleanup()
        {
            try
            {
                // The wrappers are cleared, not set to null, so the fields stay non-null
                // afterwards. A later post-install call therefore relies on IsValid to reject the
                // cleared pre-install snapshot. If either Clear throws, the lines after it are
                // skipped and _installDiff keeps its value.
                _preInstallSnapshot?.Clear();
                _postInstallSnapshot?.Clear();
                // Dropping the diff makes GetDiffSummary report no changes and makes
                // RevertRegistryChanges a no-op from here on.
                _installDiff = null;
                
                CWA_InstallerHelper.WriteLogs(LogType.FileLog, "RegistrySnapshotManager: Cleanup completed");
            }
            catch (Exception ex)
            {
                CWA_InstallerHelper.WriteLogs(LogType.ErrorLog, "RegistrySnapshotManager: Error during cleanup: " + ex.Message);
            }
        }
    }
}
