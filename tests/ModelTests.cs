/*
 * Checks the model layer. SerializableSettings.ToCoreSettings is expected to copy server, user and
 * skin and to build exactly one update folder with its version parsed from text.
 * ToApplicationInsightsProperties flattens settings into one dictionary. ModelBase setters are
 * expected to post PropertyChanged, which the test only sees after RunDispatcher pumps the current
 * thread's dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;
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
      // With no current version given, the folder's CurrentVersion is an empty Version (0.0), not
      // null.
      Assert.Equal(new Version(), Assert.Single(new SerializableSettings { UpdateFolderName = "Core" }.ToCoreSettings().RemoteUpdateFolders).CurrentVersion);
    }

    [Fact]
    public void ToApplicationInsightsProperties_KeepsTheLastOfSeveralFolders()
    {
      CoreSettings settings = new CoreSettings { ProcessName = "App", Skin = "Blue", RemoteUpdateFolders = new List<UpdateObject>() };
      settings.RemoteUpdateFolders.Add(new UpdateObject { Name = "Extra", CurrentVersion = new Version(1, 0, 1, 0) });
      settings.RemoteUpdateFolders.Add(new UpdateObject { Name = "Core", CurrentVersion = new Version(1, 0, 150, 0) });
      Dictionary<string, string> properties = settings.ToApplicationInsightsProperties();
      Assert.Equal("App", properties["ProcessName"]);
      // Skin is exported under the key Theme.
      Assert.Equal("Blue", properties["Theme"]);
      // Both folders write the same Name and CurrentVersion keys, so the values of the later
      // folder, Core, are the ones kept.
      Assert.Equal("Core", properties["Name"]);
      Assert.Equal("1.0.150.0", properties["CurrentVersion"]);
    }

    /// <summary>
    /// Name is read through an expression and can only be changed through Rename, which returns
    /// Set's result. Nick uses Get&lt;string&gt;() and Set(value) without naming the property.
    /// </summary>
    private class Person : ModelBase
    {
      public string Name { get { return Get(() => Name); } }

      public string Nick { get { return Get<string>(); } set { Set(value); } }

      public bool Rename(string i_Name)
      {
        return Set(() => Name, i_Name);
      }
    }

    [Fact]
    public void Set_PostsPropertyChangedOnTheDispatcherOnlyForANewValue()
    {
      Person person = new Person();
      List<string> changed = new List<string>();
      person.PropertyChanged += (i_Sender, i_E) => changed.Add(i_E.PropertyName);
      // Set reports true for a new value, but no notification is seen until the dispatcher has
      // run.
      Assert.True(person.Rename("a"));
      Assert.Empty(changed);
      RunDispatcher();
      Assert.Equal(new[] { "Name" }, changed);

      // Setting the same value returns false and posts nothing, as the final list of three names
      // shows.
      Assert.False(person.Rename("a"));
      person.Nick = "n";
      // A change made on another thread also shows up, after Nick, once the test thread has pumped
      // its dispatcher.
      Thread worker = new Thread(() => person.Rename("w"));
      worker.Start();
      worker.Join();
      RunDispatcher();
      Assert.Equal("n", person.Nick);
      Assert.Equal(new[] { "Name", "Nick", "Name" }, changed);

      // With BlockNotifyOnChange set, the value is still stored and Set still returns true, but no
      // notification is added.
      person.BlockNotifyOnChange = true;
      Assert.True(person.Rename("b"));
      RunDispatcher();
      Assert.Equal("b", person.Name);
      Assert.Equal(3, changed.Count);
    }

    /// <summary>
    /// PushFrame runs the current thread's dispatcher until the frame's Continue is cleared. The
    /// clearing item is queued at Background priority, so work already queued at a higher priority
    /// runs first.
    /// </summary>
    private static void RunDispatcher()
    {
      DispatcherFrame frame = new DispatcherFrame();
      Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => frame.Continue = false));
      Dispatcher.PushFrame(frame);
    }
  }
}
