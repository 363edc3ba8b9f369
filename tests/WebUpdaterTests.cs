using System.IO;
using System.Threading.Tasks;
using WpfWebUpdaterMVVM.Model;
using Xunit;

namespace WebUpdaterExtensions.Tests
{
  /// <summary>
  /// The update jobs, through WebUpdater, against the folders that UpdateServer serves.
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
    public async Task DownloadLatestUpdate_SavesTheNewestPackageInsideTheDestination()
    {
      UpdateObject folder = m_Server.Settings("1.0.150.0", "Core").RemoteUpdateFolders[0];
      DownloadInfo info = (DownloadInfo)await WebUpdater.DownloadLatestUpdate(folder);
      Assert.Equal("Core 300", info.DisplayName);
      Assert.Equal("package Core 300", File.ReadAllText(Path.Combine(folder.LocalDestinationPath, "setup300.exe")));
      Assert.Equal(info.RemoteSize, new FileInfo(Path.Combine(folder.LocalDestinationPath, "setup300.exe")).Length);
    }

    [Fact]
    public async Task DownloadLatestUpdate_TakesTheBaselineBelowItsBuild()
    {
      UpdateObject folder = m_Server.Settings("1.0.50.0", "Core").RemoteUpdateFolders[0];
      DownloadInfo info = (DownloadInfo)await WebUpdater.DownloadLatestUpdate(folder);
      Assert.Equal("Core baseline", info.DisplayName);
      Assert.Equal("baseline package", File.ReadAllText(Path.Combine(folder.LocalDestinationPath, "base.exe")));
    }

    [Theory]
    [InlineData("Core", "1.0.300.0")]
    [InlineData("NoBase", "1.0.150.0")]
    public void DownloadLatestUpdate_IsNullWithNothingNewer(string i_Folder, string i_Version)
    {
      Assert.Null(WebUpdater.DownloadLatestUpdate(m_Server.Settings(i_Version, i_Folder).RemoteUpdateFolders[0]));
    }

    [Fact]
    public async Task DownloadLatestUpdate_RefusesAFileNameOutsideTheDestination()
    {
      UpdateObject folder = m_Server.Settings("1.0.150.0", "Evil").RemoteUpdateFolders[0];
      await Assert.ThrowsAsync<InvalidDataException>(() => Task.Run(() => WebUpdater.DownloadLatestUpdate(folder)));
      Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(folder.LocalDestinationPath), "setup300.exe")));
    }
  }
}
