using System;
using System.Collections.Generic;

namespace WpfWebUpdaterMVVM.Model
{
  /// <summary>
  /// File location setting that are saved unencrypted
  /// This allow this to be written to later
  /// </summary>
  public class CoreSettings : ModelBase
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
    /// Gets or sets the remote update folders.
    /// This is a list going from most precise update, to the most generic.
    /// This means that the updater will start from the top of the list and
    /// work its way down till it finds a module that needs an update.
    /// </summary>
    /// <value>
    /// The remote update folders.
    /// </value>
    public List<UpdateObject> RemoteUpdateFolders{ get; set; }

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
    /// Converts to CoreSettings to application insights properties.
    /// </summary>
    public Dictionary<string, string> ToApplicationInsightsProperties()
    {
      //add in the properties
      Dictionary<string, string> properties = new Dictionary<string, string>
                    {
                        {"ProcessName", ProcessName},
                        { "CutoffDate", CutoffDate.ToShortDateString() },
                        { "BuildBitString", BuildBitString },
                        { "CultureLanguage", CultureLanguage },
                        { "Theme", Skin },
                    };

      //add in the created on version
      foreach (UpdateObject updateObject in RemoteUpdateFolders)
      {
        properties["Name"] = updateObject.Name;
        properties["CurrentVersion"] = updateObject.CurrentVersion.ToString();
      }

      return properties;
    }
  }
}
