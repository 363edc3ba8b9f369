using System;
using System.Collections.Generic;

namespace WpfWebUpdaterMVVM.Model
{
  /// <summary>
  /// Model to deserialize the setting.xml into
  /// </summary>
  public class SerializableSettings
  {
    /// <summary>
    /// Gets or sets the url to folder to look for updates.
    /// </summary>
    /// <value>
    /// The server.
    /// </value>
    public string Server { get; set; }

    /// <summary>
    /// Gets or sets the username. Only needed if it requires authentication
    /// </summary>
    /// <value>
    /// The username.
    /// </value>
    public string Username { get; set; }

    /// <summary>
    /// Gets or sets the password. Only needed if it requires authentication.
    /// </summary>
    /// <value>
    /// The password.
    /// </value>
    public string Password { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether [is show only if update available].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [is show only if update available]; otherwise, <c>false</c>.
    /// </value>
    public bool IsShowOnlyIfUpdateAvailable { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is read only.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is read only; otherwise, <c>false</c>.
    /// </value>
    public bool IsReadOnly { get; set; }

    /// <summary>
    /// Gets or sets the cut off date. By setting the cutoff date &lt; now, will FORCE an update each time.
    /// </summary>
    /// <value>
    /// The cut off date.
    /// </value>
    public DateTime CutoffDate { get; set; }

    /// <summary>
    /// Gets or sets the name of the process.
    /// </summary>
    /// <value>
    /// The name of the process.
    /// </value>
    public string ProcessName { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is embedded UI.
    /// Hosted in another program so do not launch UI.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is embedded UI; otherwise, <c>false</c>.
    /// </value>
    public bool IsEmbeddedUi { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is top most.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is top most; otherwise, <c>false</c>.
    /// </value>
    public bool IsTopMost { get; set; }

    /// <summary>
    /// Gets or sets the name of the webupdater host filename. Normally set to the product name.
    /// This is used for the Analytics so you can identify which program is using the webupdater
    /// </summary>
    /// <value>
    /// The webupdater host filename.
    /// </value>
    public string WebUpdaterHostFilename { get; set; }

    /// <summary>
    /// Gets or sets the name of the update folder. 
    /// This is the package name to look for on the server i.e. "Core"
    /// </summary>
    /// <value>
    /// The name of the update folder.
    /// </value>
    public string UpdateFolderName { get; set; }

    /// <summary>
    /// Gets or sets the update folder current version.
    /// The version that the local system is currently have installed.
    /// In the form of 1.4.7.3
    /// </summary>
    /// <value>
    /// The update folder current version.
    /// </value>
    public string UpdateFolderCurrentVersion { get; set; }

    /// <summary>
    /// Gets or sets the build bit string.
    /// This is used to create seperate update streams for 32bit and 64bit. 
    /// i.e. Core//x64
    /// or Core//x86
    /// </summary>
    /// <value>
    /// The build bit string.
    /// </value>
    public string BuildBitString { get; set; }

    /// <summary>
    /// Gets or sets the culture language.
    /// i.e. Deutsch (Deutschland)
    /// </summary>
    /// <value>
    /// The culture language.
    /// </value>
    public string CultureLanguage { get; set; }

    /// <summary>
    /// Gets or sets the skin.
    /// i.e. Blue
    /// </summary>
    /// <value>
    /// The skin.
    /// </value>
    public string Skin { get; set; }

    /// <summary>
    /// Gets or sets the custom analytics file.
    /// If set, then the system will look for this file to add anothe custom analytics URL to post to.
    /// </summary>
    /// <value>
    /// The custom analytics file.
    /// </value>
    public string CustomAnalyticsFile { get; set; }


    /// <summary>
    /// Converts to core settings.
    /// </summary>
    public CoreSettings ToCoreSettings()
    {
      CoreSettings settings = new CoreSettings
      {
        Server = Server,
        Username = Username,
        Password = Password,
        IsShowOnlyIfUpdateAvailable = IsShowOnlyIfUpdateAvailable,
        IsReadOnly = IsReadOnly,
        CutoffDate = CutoffDate,
        ProcessName = ProcessName,
        IsEmbeddedUi = IsEmbeddedUi,
        IsTopMost = IsTopMost,
        BuildBitString = BuildBitString,
        CultureLanguage = CultureLanguage,
        Skin = Skin,
        CustomAnalyticsFile = CustomAnalyticsFile,
      };

      //add in the update folder structure
      UpdateObject folder = new UpdateObject
      {
        Name = UpdateFolderName,
        CurrentVersion = !string.IsNullOrEmpty(UpdateFolderCurrentVersion) ? new System.Version(UpdateFolderCurrentVersion) : new System.Version(),
      };

      settings.RemoteUpdateFolders = new List<UpdateObject>()
      {
        folder
      };

      return settings;
    }
  }


}
