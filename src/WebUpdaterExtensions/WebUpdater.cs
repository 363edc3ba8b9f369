/*
 * Exposes update checks to the host application and launches a separate updater process. The check
 * and info methods walk CoreSettings.RemoteUpdateFolders in order, assigning the shared settings
 * to each folder before delegating to UpdateService, and stop at the first folder that yields a
 * result. The download methods forward unchanged. SpawnUpdaterHost ends any running
 * WebUpdaterHost, writes the settings as XML under local app data and starts the host with that
 * file's path as its argument.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Serialization;
using WpfWebUpdaterMVVM.Data;
using WpfWebUpdaterMVVM.Model;

namespace WebUpdaterExtensions
{
    public static class WebUpdater
    {
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr i_HWnd);
        /// <summary>
        /// Each folder check downloads that folder's index, so later folders are contacted only
        /// when earlier ones report nothing. The Settings assignment changes the folder objects
        /// held by the CoreSettings.
        /// </summary>
        public static bool IsUpdateAvailable(CoreSettings i_CoreSettings)
        {
            foreach (var updateFolder in i_CoreSettings.RemoteUpdateFolders)
            {
                updateFolder.Settings = i_CoreSettings;
                if (UpdateService.IsUpdatesAvailable(updateFolder))
                {
                    return true;
                }
            }
            return false;
        }

        public static DownloadInfo GetDownloadInfo(CoreSettings i_CoreSettings)
        {
            foreach (var updateFolder in i_CoreSettings.RemoteUpdateFolders)
            {
                updateFolder.Settings = i_CoreSettings;
                var downloadInfo = UpdateService.GetDownloadInfo(updateFolder);
                if (downloadInfo != null)
                {
                    return downloadInfo;
                }
            }
            return null;
        }

        public static Task<object> DownloadUpdate(UpdateObject i_UpdateObject, DownloadInfo i_SpecificDownloadInfo = null)
        {
            return UpdateService.DownloadUpdate(i_UpdateObject, i_SpecificDownloadInfo);
        }

        public static Task<object> DownloadLatestUpdate(UpdateObject i_UpdateObject)
        {
            return UpdateService.DownloadLatestUpdate(i_UpdateObject);
        }

        public static void SpawnUpdaterHost(SerializableSettings i_Settings)
        {
            var foundOtherUpdater = Process.GetProcessesByName("WebUpdaterHost");
            if (foundOtherUpdater.Length > 0)
            {
                foreach (var possibleStuckProcess in foundOtherUpdater)
                {
                    possibleStuckProcess.Kill();
                    // Waits at most 2000 ms per process, and one still running after that is not
                    // waited for any further.
                    possibleStuckProcess.WaitForExit(2000);
                }
            }

            // The settings file ends up at LocalApplicationData, then the fixed folder, then
            // Updates\settings.xml, and the folder is created when absent.
            var appdataPath = String.Format("{0}\\DalbeTor", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
            var resultsPath = Path.Combine(appdataPath, "Updates");
            var settingsFilename = Path.Combine(resultsPath, "settings.xml");
            if (!Directory.Exists(resultsPath))
                Directory.CreateDirectory(resultsPath);
            var writer = new XmlSerializer(typeof(SerializableSettings));
            // StreamWriter replaces any existing settings.xml, and closing it before the host
            // starts flushes the XML so the host reads complete content.
            var wfile = new System.IO.StreamWriter(settingsFilename);
            writer.Serialize(wfile, i_Settings);
            wfile.Close();

            // The settings file is written even when the host executable is missing.
            if (!File.Exists(i_Settings.WebUpdaterHostFilename))
            {
                throw new FileNotFoundException("Updater missing. Cannot check for updates. ReInstall or contact support", i_Settings.WebUpdaterHostFilename);
            }

            // Queried again after the kills. A host found now is brought to the foreground instead
            // of a second one being started.
            foundOtherUpdater = Process.GetProcessesByName("WebUpdaterHost");
            if (foundOtherUpdater.Length == 0)
            {
                Process runningProcess = new Process
                {
                    StartInfo =
                    {
                        FileName = i_Settings.WebUpdaterHostFilename,
                        Arguments = "\"" + settingsFilename + "\""
                    }
                };

                // run your applicaiton
                runningProcess.Start();

                // A background task waits for exit and disposes the Process, so this method
                // returns without blocking.
                Task.Factory.StartNew(() =>
                {
                    runningProcess.WaitForExit();
                    runningProcess.Dispose();
                });
            }
            else
            {
                // Takes the first match's MainWindowHandle, which is zero when that process has no
                // main window.
                SetForegroundWindow(foundOtherUpdater[0].MainWindowHandle);
            }
        }
    }
}
