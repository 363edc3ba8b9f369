/*
 * Stand-in for WebUpdaterHost, the WPF updater window that WebUpdater.SpawnUpdaterHost starts. The
 * real window is a separate program, not part of this repository, and is not rebuilt here. This
 * console program only reads the settings file it is given, turns it into CoreSettings and prints
 * what it read, then exits.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using WpfWebUpdaterMVVM.Model;

namespace WebUpdaterHost
{
  public static class Program
  {
    public static int Main(string[] i_Args)
    {
      if (i_Args.Length != 1)
      {
        Console.Error.WriteLine("usage: WebUpdaterHost <settings.xml>");
        return 1;
      }

      SerializableSettings serializable;
      using (StreamReader reader = new StreamReader(i_Args[0]))
      {
        serializable = (SerializableSettings)new XmlSerializer(typeof(SerializableSettings)).Deserialize(reader);
      }

      CoreSettings settings = serializable.ToCoreSettings();
      Console.WriteLine("WebUpdaterHost stand-in: server {0}", settings.Server);
      foreach (UpdateObject folder in settings.RemoteUpdateFolders)
      {
        Console.WriteLine("WebUpdaterHost stand-in: folder {0}, current version {1}", folder.Name, folder.CurrentVersion);
      }
      return 0;
    }
  }
}
