using System;
using System.Xml.Serialization;
using WpfWebUpdaterMVVM.Utility;

namespace WpfWebUpdaterMVVM.Model
{
  /// <summary>
  /// Contains all the information for the remote folder
  /// </summary>
  public class RemoteUpdateFolder : ModelBase
  {
    /// <summary>
    /// Gets or sets the author, person who created the folder.
    /// </summary>
    /// <value>
    /// The author.
    /// </value>
    public string Author { get; set; }

    /// <summary>
    /// Gets or sets the version this folder represents.
    /// </summary>
    /// <value>
    /// The version.
    /// </value>
    public string Version { get; set; }

    /// <summary>
    /// Gets or sets the date this version was created.
    /// </summary>
    /// <value>
    /// The date.
    /// </value>
    public DateTime Date { get; set; }

    /// <summary>
    /// Gets or sets the name of the remote download information filename.
    /// i.e. Updates.xml
    /// </summary>
    /// <value>
    /// The name of the remote download information filename.
    /// </value>
    public string RemoteDownloadInfoFilename { get; set; }

    /// <summary>
    /// Gets or sets the update object.
    /// </summary>
    /// <value>
    /// The update object.
    /// </value>
    public UpdateObject UpdateObject { get; set; }

    /// <summary>
    /// Gets the remote path.
    /// </summary>
    /// <value>
    /// The remote path.
    /// </value>
    private string RemotePath
    {
      get
      {
        return UpdateObject.Name;
      }
    }

    /// <summary>
    /// Gets the download full path.
    /// </summary>
    /// <value>
    /// The download full path.
    /// </value>
    public string DownloadFullPath
    {
      get
      {
        return RemotePath.Length > 0 ? string.Format("{0}/{1}", RemotePath, RemoteDownloadInfoFilename) : RemoteDownloadInfoFilename;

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
        return MPath.PathCombine(UpdateObject.LocalDestinationPath, RemoteDownloadInfoFilename);
      }
    }
  }
}
