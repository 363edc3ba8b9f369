using System;
using System.Security.AccessControl;
using System.Security.Principal;
using WpfWebUpdaterMVVM.Utility;

namespace WpfWebUpdaterMVVM.Model
{
  /// <summary>
  /// Contains the setting for this folder.
  /// </summary>
  [Serializable]
  public class UpdateObject : ModelBase
  {
    /// <summary>
    /// Name of the update folder
    /// </summary>
    private string mName;

    /// <summary>
    /// Gets or sets the name of the update folder.
    /// Will append BuildBitString if set like 'Core//x64'
    /// </summary>
    /// <value>
    /// The name of the update folder.
    /// </value>
    public string Name  
    {
      get  
      {
        return !string.IsNullOrEmpty(Settings.BuildBitString) ?  string.Format("{0}//{1}", mName, Settings.BuildBitString) : mName; 
      }

      set 
      { 
        mName = value; 
      }
    }

    /// <summary>
    /// Gets or sets the current version of the executable/folder.
    /// </summary>
    /// <value>
    /// The current version.
    /// </value>
    public Version CurrentVersion { get; set; }

    /// <summary>
    /// Gets or sets the settings.
    /// </summary>
    /// <value>
    /// The settings.
    /// </value>
    public CoreSettings Settings { get; set; }

    /// <summary>
    /// Gets a value indicating whether the updater is running as an administrator
    /// This is used to correctly store/find the correct file structure
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is an administrator; otherwise, <c>false</c>.
    /// </value>
    public static bool IsAnAdministrator
    {
      get
      {
        WindowsIdentity identity = WindowsIdentity.GetCurrent();

        if (identity != null)
        {
          WindowsPrincipal principal = new WindowsPrincipal(identity);

          return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        return false;
      }
    }

    /// <summary>
    /// Gets the application data path.
    /// </summary>
    /// <value>
    /// The application data path.
    /// </value>
    private static string AppDataPath
    {
      get
      {
        string Directory = string.Format(@"{0}\DalbeTor", IsAnAdministrator ? Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) : Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
        return MPath.PathCombine(Directory, "Updater");
      }
    }

    /// <summary>
    /// Initializes a new instance with default settings.
    /// </summary>
    public UpdateObject()
    {
      Settings = new CoreSettings();
    }

    /// <summary>
    /// Gets the remote full filename. As a normal http URL
    /// </summary>
    /// <value>
    /// The remote full filename.
    /// </value>
    public string RemoteFullFilename
    {
      get
      {
        // remote path includes the separator char '/'
        return string.Format("{0}/{1}", Name, "Updates.xml");
      }
    }


    /// <summary>
    /// Stores the local path on the client computer.
    /// </summary>
    private string _localDestinationPath = AppDataPath;

    /// <summary>
    /// Gets the path where the downloads should be saved.
    /// If not set, it will use the defualt AppData folder to store the files.
    /// </summary>
    /// <value>
    /// The local destination path.
    /// </value>
    public string LocalDestinationPath
    {
      get
      {
        // Local path
        return AppDataPath == _localDestinationPath ? string.Format(@"{0}\{1}", _localDestinationPath, Name) : _localDestinationPath;
      }

      set
      {
        _localDestinationPath = value;
      }
    }

    /// <summary>
    /// Gets the local full filename.
    /// </summary>
    /// <value>
    /// The local full filename.
    /// </value>
    public string LocalFullFilename
    {
      get
      {
        // Local mPath
        return string.Format(@"{0}\{1}", LocalDestinationPath, "Updates.xml");
      }
    }
  }
}
