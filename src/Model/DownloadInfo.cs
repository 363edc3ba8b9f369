using System;
using System.Xml.Serialization;

namespace WpfWebUpdaterMVVM.Model
{
  /// <summary>
  /// Once available, this will hold the Details of the update
  /// </summary>
  public class DownloadInfo
  {
    /// <summary>
    /// Gets or sets the display name.
    /// </summary>
    /// <value>
    /// The display name.
    /// </value>
    public string DisplayName { get; set; }

    /// <summary>
    /// Gets or sets the remote filename.
    /// </summary>
    /// <value>
    /// The remote filename.
    /// </value>
    [XmlElement("RemoteLocation")]
    public string RemoteFilename { get; set; }

    /// <summary>
    /// Gets or sets the local filename.
    /// </summary>
    /// <value>
    /// The local filename.
    /// </value>
    public string LocalFilename { get; set; }

    /// <summary>
    /// Gets or sets the timestamp of the remote file
    /// </summary>
    /// <value>
    /// The remote dateTime.
    /// </value>
    public string RemoteDate { get; set; }

    /// <summary>
    /// Gets the remote dateTime.
    /// </summary>
    /// <value>
    /// The remote dateTime.
    /// </value>
    [XmlIgnore]
    public DateTime DateTime
    {
      get
      {
        return string.IsNullOrEmpty(RemoteDate) ? new DateTime() : DateTime.Parse(RemoteDate);
      }
    }

    /// <summary>
    /// Gets or sets the version of the remote file.
    /// </summary>
    /// <value>
    /// The version of the remote file.
    /// </value>
    public string RemoteVersion { get; set; }

    /// <summary>
    /// Gets the version.
    /// </summary>
    /// <value>
    /// The version.
    /// </value>
    [XmlIgnore]
    public Version Version
    {
      get
      {
        return !string.IsNullOrEmpty(RemoteVersion) ? new Version(RemoteVersion) : new Version();
      }
    }

    /// <summary>
    /// Gets or sets the size of the remote file.
    /// </summary>
    /// <value>
    /// The size of the remote file.
    /// </value>
    [XmlIgnore]
    public long RemoteSize { get; set; }
  }
}
