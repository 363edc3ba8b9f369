/*
 * Drives WebUpdater's update calls against the folders UpdateServer writes. It checks whether an
 * update is available, which DownloadInfo is picked across several folders, and downloading the
 * newest or baseline package. It also covers refusing a local name outside the destination,
 * downloading a chosen package, and writing settings before starting the host program. Settings
 * gives every folder its own unused download path, so downloads from different tests do not meet.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Serialization;
using WpfWebUpdaterMVVM.Model;
using Xunit;

namespace WebUpdaterExtensions.Tests
{
  /// <summary>
  /// The update calls of WebUpdater, against the folders that UpdateServer serves.
  /// </summary>
  [Collection("server")]
  public class WebUpdaterTests
  {
    private readonly UpdateServer m_Server;

    public WebUpdaterTests(UpdateServer i_Server)
    {
      m_Server = i_Server;
    }

    [Theory]
    [InlineData("Core", "1.0.150.0", true)]
    [InlineData("Core", "1.0.300.0", false)]
    [InlineData("Core", "1.0.50.0", true)]
    [InlineData("Extra", "1.0.50.0", false)]
    [InlineData("NoBase", "1.0.150.0", false)]
    public void IsUpdateAvailable_ComparesVersionsOrTakesTheBaseline(string i_Folder, string i_Version, bool i_Expected)
    {
      Assert.Equal(i_Expected, WebUpdater.IsUpdateAvailable(m_Server.Settings(i_Version, i_Folder)));
    }

    [Fact]
    public void IsUpdateAvailable_ReadsTheBuildBitFolder()
    {
      CoreSettings settings = m_Server.Settings("1.0.250.0", "Core");
      Assert.True(WebUpdater.IsUpdateAvailable(settings));
      settings.BuildBitString = "x64";
      Assert.False(WebUpdater.IsUpdateAvailable(settings));
    }

    [Fact]
    public void GetDownloadInfo_WalksDownTheFoldersToTheFirstUpdate()
    {
      // Extra has nothing above 150, so the walk goes on to Core and returns its 300 info.
      // RemoteSize is filled from the served file's length.
      DownloadInfo info = WebUpdater.GetDownloadInfo(m_Server.Settings("1.0.150.0", "Extra", "Core"));
      Assert.Equal("Core 300", info.DisplayName);
      Assert.Equal(new Version(1, 0, 300, 0), info.Version);
      Assert.Equal("package Core 300".Length, info.RemoteSize);
      // At 300, neither folder has anything newer.
      Assert.Null(WebUpdater.GetDownloadInfo(m_Server.Settings("1.0.300.0", "Extra", "Core")));
    }

    [Theory]
    [InlineData("1.0.150.0", "Core 300", "setup300.exe", "package Core 300")]
    [InlineData("1.0.50.0", "Core baseline", "base.exe", "baseline package")]
    public async Task DownloadLatestUpdate_SavesTheNewestOrBaselinePackageInsideTheDestination(string i_Version, string i_DisplayName, string i_Filename, string i_Content)
    {
      UpdateObject folder = m_Server.Settings(i_Version, "Core").RemoteUpdateFolders[0];
      DownloadInfo info = (DownloadInfo)await WebUpdater.DownloadLatestUpdate(folder);
      Assert.Equal(i_DisplayName, info.DisplayName);
      Assert.Equal(i_Content, File.ReadAllText(Path.Combine(folder.LocalDestinationPath, i_Filename)));
      Assert.Equal(i_Content.Length, info.RemoteSize);
    }

    [Theory]
    [InlineData("Core", "1.0.300.0")]
    [InlineData("NoBase", "1.0.150.0")]
    public void DownloadLatestUpdate_IsNullWithNothingNewer(string i_Folder, string i_Version)
    {
      // With nothing newer the call returns null rather than a task, so there is nothing to await.
      Assert.Null(WebUpdater.DownloadLatestUpdate(m_Server.Settings(i_Version, i_Folder).RemoteUpdateFolders[0]));
    }

    [Fact]
    public async Task DownloadLatestUpdate_RefusesAFileNameOutsideTheDestination()
    {
      UpdateObject folder = m_Server.Settings("1.0.150.0", "Evil").RemoteUpdateFolders[0];
      // Task.Run surfaces the exception whether the call throws at once or its returned task
      // faults.
      await Assert.ThrowsAsync<InvalidDataException>(() => Task.Run(() => WebUpdater.DownloadLatestUpdate(folder)));
      // The name "..\setup300.exe" would resolve to the destination's parent, so nothing may be
      // written there.
      Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(folder.LocalDestinationPath), "setup300.exe")));
    }

    [Fact]
    public async Task DownloadUpdate_SavesTheChosenPackageInsideTheDestination()
    {
      UpdateObject folder = m_Server.Settings("1.0.150.0", "Core").RemoteUpdateFolders[0];
      DownloadInfo chosen = new DownloadInfo { RemoteFilename = "setup200.exe", LocalFilename = "setup200.exe" };
      // DownloadUpdate returns the same DownloadInfo it was given, with RemoteSize filled in.
      Assert.Same(chosen, await WebUpdater.DownloadUpdate(folder, chosen));
      Assert.Equal("package Core 200", File.ReadAllText(Path.Combine(folder.LocalDestinationPath, "setup200.exe")));
      Assert.Equal("package Core 200".Length, chosen.RemoteSize);
      // Called with the folder alone, it returns null.
      Assert.Null(WebUpdater.DownloadUpdate(folder));
    }

    [Fact]
    public void SpawnUpdaterHost_WritesTheSettingsAndStartsTheHost()
    {
      SerializableSettings settings = new SerializableSettings { Server = "http://localhost", UpdateFolderName = "Core", UpdateFolderCurrentVersion = "1.0.150.0", WebUpdaterHostFilename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WebUpdaterHost.exe") };
      WebUpdater.SpawnUpdaterHost(settings);
      // The settings are written as XML under the local application data folder before the host
      // starts, and read back here with XmlSerializer.
      using (StreamReader reader = new StreamReader(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DalbeTor", "Updates", "settings.xml")))
      {
        SerializableSettings written = (SerializableSettings)new XmlSerializer(typeof(SerializableSettings)).Deserialize(reader);
        Assert.Equal("Core", written.UpdateFolderName);
        Assert.Equal(settings.WebUpdaterHostFilename, written.WebUpdaterHostFilename);
      }

      settings.WebUpdaterHostFilename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Missing.exe");
      // A host file that does not exist raises FileNotFoundException.
      Assert.Throws<FileNotFoundException>(() => WebUpdater.SpawnUpdaterHost(settings));
    }
  }
}
