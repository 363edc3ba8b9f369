using System;
using System.Collections.Generic;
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
  
    [Fact]
    public void ToApplicationInsightsProperties_KeepsTheLastOfSeveralFolders()
    {
      CoreSettings settings = new CoreSettings { ProcessName = "App", Skin = "Blue", RemoteUpdateFolders = new List<UpdateObject>() };
      settings.RemoteUpdateFolders.Add(new UpdateObject { Name = "Extra", CurrentVersion = new Version(1, 0, 1, 0) });
      settings.RemoteUpdateFolders.Add(new UpdateObject { Name = "Core", CurrentVersion = new Version(1, 0, 150, 0) });
      Dictionary<string, string> properties = settings.ToApplicationInsightsProperties();
      Assert.Equal("App", properties["ProcessName"]);
      Assert.Equal("Blue", properties["Theme"]);
      Assert.Equal("Core", properties["Name"]);
      Assert.Equal("1.0.150.0", properties["CurrentVersion"]);
    }
  }
}
