using System;
using WpfWebUpdaterMVVM.Model;
using Xunit;

namespace WebUpdaterExtensions.Tests
{
  public class ModelTests
  {
    [Fact]
    public void ToCoreSettings_CarriesTheSettingsAndOneFolder()
    {
      SerializableSettings serializable = new SerializableSettings { Server = "http://localhost", Username = "user", Skin = "Blue", UpdateFolderName = "Core", UpdateFolderCurrentVersion = "1.0.150.0" };
      CoreSettings settings = serializable.ToCoreSettings();
      Assert.Equal("http://localhost", settings.Server);
      Assert.Equal("user", settings.Username);
      Assert.Equal("Blue", settings.Skin);
      UpdateObject folder = Assert.Single(settings.RemoteUpdateFolders);
      Assert.Equal("Core", folder.Name);
      Assert.Equal(new Version(1, 0, 150, 0), folder.CurrentVersion);
    }
  }
}
