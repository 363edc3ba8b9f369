/*
 * Decides from a remote XML index whether a newer update exists, then fetches that update's
 * download descriptor and its payload over HTTP. Each entry point first prepares the local
 * destination folder, downloads the index to LocalFullFilename and parses it. The index root
 * "Updates" carries BaseLineVersion. When the current Build is at or past it, the newest "Update"
 * entry whose Version exceeds the current version is used; otherwise the descriptor named by
 * BaseLineInfoFilename is used. GetDownloadInfo turns that descriptor into a DownloadInfo with
 * RemoteSize filled, and the download methods start an async transfer of the file it names.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using WpfWebUpdaterMVVM.Model;
using WpfWebUpdaterMVVM.Utility;

namespace WpfWebUpdaterMVVM.Data
{
    static class UpdateService
    {
        public static bool IsUpdatesAvailable(UpdateObject i_UpdateObject)
        {
            // The destination folder must exist before the index is downloaded into it, and
            // attributes under its parent are set to Normal before files there are overwritten.
            MPath.CreateDirRecursive(i_UpdateObject.LocalDestinationPath, "\\");
            MPath.SetAttributesRecursive(Path.GetDirectoryName(i_UpdateObject.LocalDestinationPath), "*.*", FileAttributes.Normal);
            UpdateHttpService.DownloadFile(i_UpdateObject.Settings, i_UpdateObject.RemoteFullFilename, i_UpdateObject.LocalFullFilename);
            XDocument doc;
            // DTDs are ignored and no resolver is set, so loading the downloaded index fetches no
            // external entities or documents.
            using (var reader = XmlReader.Create(i_UpdateObject.LocalFullFilename, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
                doc = XDocument.Load(reader);

            if (doc.Descendants("Updates").Any() == false)
                return false;

            if (doc.Element("Updates").Attributes("BaseLineVersion").Any() == false)
                return false;
            var attribute = doc.Element("Updates").Attribute("BaseLineVersion");

            if (attribute != null)
            {
                var baseLineVersion = Convert.ToInt32(attribute.Value);
                if (i_UpdateObject.CurrentVersion.Build >= baseLineVersion)
                {
                    // Every Update element needs a Version child, because Element returns null
                    // when it is missing and reading .Value then throws NullReferenceException.
                    int count = doc.Descendants("Update").Where(update => update.Element("Version").Value.ToVersion() > i_UpdateObject.CurrentVersion).Count();

                    if (count > 0)
                        return true;
                }
                else
                {
                    // Below the baseline, incremental entries are ignored. Only the presence of
                    // this attribute decides the result, and its value is not read here.
                    var baseline = doc.Element("Updates").Attribute("BaseLineInfoFilename");

                    if (baseline != null)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns null rather than a Task when no DownloadInfo is given, so callers must check
        /// before awaiting. The local target is LocalDestinationPath + "\" + LocalFilename and the
        /// remote name is Name + "/" + RemoteFilename. For example, Name "app" with RemoteFilename
        /// "setup.zip" gives "app/setup.zip".
        /// </summary>
        public static Task<object> DownloadUpdate(UpdateObject i_UpdateObject, DownloadInfo i_SpecificDownloadInfo = null)
        {
            var downloadInfo = i_SpecificDownloadInfo;

            if (downloadInfo != null)
            {
                MPath.CreateDirRecursive(i_UpdateObject.LocalDestinationPath, "\\");
                MPath.SetAttributesRecursive(Path.GetDirectoryName(i_UpdateObject.LocalDestinationPath), "*.*", FileAttributes.Normal);
                var localFullFilename = i_UpdateObject.LocalDestinationPath + "\\" + RelativeFileName(downloadInfo.LocalFilename);
                var remoteFullFilename = i_UpdateObject.Name + "/" + downloadInfo.RemoteFilename;
                // RemoteSize is set synchronously before the transfer starts, so the DownloadInfo
                // handed to the async download already carries the expected size.
                downloadInfo.RemoteSize = UpdateHttpService.GetFileSize(i_UpdateObject.Settings, remoteFullFilename);
                return UpdateHttpService.DownloadFileAsync(i_UpdateObject.Settings, remoteFullFilename, localFullFilename, downloadInfo);
            }
            return null;
        }

        /// <summary>
        /// Works like DownloadUpdate, but GetDownloadInfo supplies the descriptor and downloads the
        /// index and descriptor synchronously before any Task is returned. Returns null when no
        /// update applies.
        /// </summary>
        public static Task<object> DownloadLatestUpdate(UpdateObject i_UpdateObject)
        {
            var downloadInfo = GetDownloadInfo(i_UpdateObject);

            if (downloadInfo != null)
            {
                MPath.CreateDirRecursive(i_UpdateObject.LocalDestinationPath, "\\");
                MPath.SetAttributesRecursive(Path.GetDirectoryName(i_UpdateObject.LocalDestinationPath), "*.*", FileAttributes.Normal);
                var localFullFilename = i_UpdateObject.LocalDestinationPath + "\\" + RelativeFileName(downloadInfo.LocalFilename);
                var remoteFullFilename = i_UpdateObject.Name + "/" + downloadInfo.RemoteFilename;
                downloadInfo.RemoteSize = UpdateHttpService.GetFileSize(i_UpdateObject.Settings, remoteFullFilename);
                return UpdateHttpService.DownloadFileAsync(i_UpdateObject.Settings, remoteFullFilename, localFullFilename, downloadInfo);
            }
            return null;
        }

        public static Task<object> InstallUpdate(DownloadInfo i_SpecificDownloadInfo)
        {
            return null;
        }

        /// <summary>
        /// Checks names that come from downloaded data. Rooted paths and any ".." segment, split on
        /// either slash, throw InvalidDataException. Null or empty names come back unchanged.
        /// Example: "v2\setup.zip" passes, while "..\x.exe" or "C:\x.exe" throws.
        /// </summary>
        private static string RelativeFileName(string i_Name)
        {
            if (string.IsNullOrEmpty(i_Name))
                return i_Name;
            if (Path.IsPathRooted(i_Name) || i_Name.Split('\\', '/').Any(part => part == ".."))
                throw new InvalidDataException("Update file name must stay inside the update folder: " + i_Name);
            return i_Name;
        }

        /// <summary>
        /// Follows the same rules as IsUpdatesAvailable but returns the chosen descriptor, or null
        /// when the root, the baseline attribute or a qualifying entry is missing. Its result feeds
        /// DownloadLatestUpdate.
        /// </summary>
        public static DownloadInfo GetDownloadInfo(UpdateObject i_UpdateObject)
        {
            MPath.CreateDirRecursive(i_UpdateObject.LocalDestinationPath, "\\");
            MPath.SetAttributesRecursive(Path.GetDirectoryName(i_UpdateObject.LocalDestinationPath), "*.*", FileAttributes.Normal);
            UpdateHttpService.DownloadFile(i_UpdateObject.Settings, i_UpdateObject.RemoteFullFilename, i_UpdateObject.LocalFullFilename);

            XDocument doc;
            using (var reader = XmlReader.Create(i_UpdateObject.LocalFullFilename, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
                doc = XDocument.Load(reader);

            if (doc.Descendants("Updates").Any() == false)
                return null;

            if (doc.Element("Updates").Attributes("BaseLineVersion").Any() == false)
                return null;
            var attribute = doc.Element("Updates").Attribute("BaseLineVersion");

            if (attribute != null)
            {
                var baseLineVersion = Convert.ToInt32(attribute.Value);
                if (i_UpdateObject.CurrentVersion.Build >= baseLineVersion)
                {
                    var updates = doc.Descendants("Update").Where(update => update.Element("Version").Value.ToVersion() > i_UpdateObject.CurrentVersion);

                    if (updates.Any())
                    {
                        var downloadFilename = updates.OrderByDescending(s => s.Element("Version").Value.ToVersion()).First().Element("RemoteDownloadInfoFilename").Value;
                        // The name is checked before it is joined to the local folder, so a
                        // descriptor name that is rooted or contains ".." throws before anything
                        // is written.
                        var infofilename = i_UpdateObject.LocalDestinationPath + "\\" + RelativeFileName(downloadFilename);
                        var remotePathInfoFilename = i_UpdateObject.Name + "/" + downloadFilename;
                        UpdateHttpService.DownloadFile(i_UpdateObject.Settings, remotePathInfoFilename, infofilename);
                        var downloadInfo = File.ReadAllText(infofilename).ToObject<DownloadInfo>();

                        var remotePathDownLoadFilename = i_UpdateObject.Name + "/" + downloadInfo.RemoteFilename;
                        // The size reported by the server overwrites any RemoteSize that the
                        // descriptor itself contained.
                        downloadInfo.RemoteSize = UpdateHttpService.GetFileSize(i_UpdateObject.Settings, remotePathDownLoadFilename);
                        return downloadInfo;
                    }
                }
                else
                {
                    var baseline = doc.Element("Updates").Attribute("BaseLineInfoFilename");

                    if (baseline != null)
                    {
                        // The baseline descriptor is located, checked, downloaded and sized the
                        // same way as an incremental one.
                        var infofilename = i_UpdateObject.LocalDestinationPath + "\\" + RelativeFileName(baseline.Value);
                        var remotePathInfoFilename = i_UpdateObject.Name + "/" + baseline.Value;
                        UpdateHttpService.DownloadFile(i_UpdateObject.Settings, remotePathInfoFilename, infofilename);

                        var downloadInfo = File.ReadAllText(infofilename).ToObject<DownloadInfo>();
                        var remotePathDownLoadFilename = i_UpdateObject.Name + "/" + downloadInfo.RemoteFilename;
                        downloadInfo.RemoteSize = UpdateHttpService.GetFileSize(i_UpdateObject.Settings, remotePathDownLoadFilename);
                        return downloadInfo;
                    }
                }
            }
            return null;
        }
    }
}
