/*
 * Example: the part a Windows program plays when it keeps itself up to date with
 * WebUpdaterExtensions. It checks the Core folder on http://localhost for a version newer than
 * the one given (default 1.0.150.0), prints the latest update's details, downloads it, prints the
 * analytics properties and starts the updater window (here the stand-in from stubs/WebUpdaterHost).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using WebUpdaterExtensions;
using WpfWebUpdaterMVVM.Model;

namespace UpdateCheck
{
  public static class Program
  {
    public static void Main(string[] i_Args)
    {
      SerializableSettings serializable = new SerializableSettings
      {
        Server = "http://localhost",
        UpdateFolderName = "Core",
        UpdateFolderCurrentVersion = i_Args.Length > 0 ? i_Args[0] : "1.0.150.0",
        WebUpdaterHostFilename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WebUpdaterHost.exe"),
      };
      CoreSettings settings = serializable.ToCoreSettings();
      UpdateObject folder = settings.RemoteUpdateFolders[0];
      folder.LocalDestinationPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "downloads", "Core");

      Console.WriteLine("Current version {0}: update available: {1}", folder.CurrentVersion, WebUpdater.IsUpdateAvailable(settings));

      DownloadInfo info = WebUpdater.GetDownloadInfo(settings);
      Console.WriteLine(info == null ? "Latest update: none" : string.Format("Latest update: {0}, version {1}, {2} bytes", info.DisplayName, info.Version, info.RemoteSize));

      Task<object> download = WebUpdater.DownloadLatestUpdate(folder);
      if (download == null)
      {
        Console.WriteLine("Nothing to download");
      }
      else
      {
        DownloadInfo downloaded = (DownloadInfo)download.Result;
        FileInfo package = new FileInfo(Path.Combine(folder.LocalDestinationPath, downloaded.LocalFilename));
        Console.WriteLine("Downloaded {0} ({1} bytes)", package.FullName, package.Length);
      }

      Console.WriteLine("Analytics properties:");
      foreach (KeyValuePair<string, string> property in settings.ToApplicationInsightsProperties())
      {
        Console.WriteLine("  {0} = {1}", property.Key, property.Value);
      }

      WebUpdater.SpawnUpdaterHost(serializable);
      Console.WriteLine("Started the updater window {0}", serializable.WebUpdaterHostFilename);
    }
  }
}
