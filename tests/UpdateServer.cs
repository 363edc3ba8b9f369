/*
 * Writes update folders under a fresh temporary directory and serves them over HttpListener on a
 * background thread, so one instance can be shared by a test collection. Each folder gets an
 * Updates.xml that names info files by build number, plus info files and packages for builds 100,
 * 200 and 300 and a baseline package. Settings and NewLocalPath give tests CoreSettings aimed at
 * the server and unused download paths inside the same tree. Dispose stops listening and deletes
 * the tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using WpfWebUpdaterMVVM.Model;
using Xunit;

namespace WebUpdaterExtensions.Tests
{
  /// <summary>
  /// Serves update folders, written to a temporary directory, on http://localhost:80/, and the
  /// folder other-port alone on http://localhost:8080/.
  /// </summary>
  public sealed class UpdateServer : IDisposable
  {
    public const string Server = "http://localhost";

    public const string OtherPortServer = "http://localhost:8080";

    /// <summary>
    /// The GUID makes each instance's root unique.
    /// </summary>
    public readonly string Root = Path.Combine(Path.GetTempPath(), "webupdater-tests-" + Guid.NewGuid().ToString("N"));

    private readonly HttpListener m_Listener = new HttpListener();

    public UpdateServer()
    {
      // Core lists 200 and 300 over a baseline of 100, whose Baseline.xml names base.exe at
      // version 1.0.100.0.
      Folder("Core", "BaseLineVersion=\"100\" BaseLineInfoFilename=\"Baseline.xml\"", "1.0.200.0", "1.0.300.0");
      File.WriteAllText(Path.Combine(Root, "Core", "Baseline.xml"), Info("Core baseline", "base.exe", "base.exe", "1.0.100.0"));
      // This creates x64 inside Core, listing only 1.0.200.0. The BuildBitString test reads this
      // folder.
      Folder("Core//x64", "BaseLineVersion=\"100\"", "1.0.200.0");
      Folder("Extra", "BaseLineVersion=\"100\"", "1.0.100.0");
      Folder("NoBase", "", "1.0.300.0");
      Folder("Evil", "BaseLineVersion=\"100\"", "1.0.300.0");
      // This is written after Folder, so it replaces Evil's generated Info300.xml, giving a local
      // name that climbs out of the destination.
      File.WriteAllText(Path.Combine(Root, "Evil", "Info300.xml"), Info("Evil 300", "setup300.exe", @"..\setup300.exe", "1.0.300.0"));
      Directory.CreateDirectory(Path.Combine(Root, "other-port"));
      File.WriteAllText(Path.Combine(Root, "other-port", "only.exe"), "served on port 8080 alone");

      m_Listener.Prefixes.Add("http://localhost:80/");
      m_Listener.Prefixes.Add(OtherPortServer + "/");
      m_Listener.Start();
      // As a background thread it does not keep the test process alive.
      new Thread(Serve) { IsBackground = true }.Start();
    }

    /// <summary>
    /// Writes the folder's Updates.xml, listing the given versions, beside an info file and a
    /// package for each of the builds 100, 200 and 300 and a baseline package.
    /// </summary>
    private void Folder(string i_Name, string i_Attributes, params string[] i_Versions)
    {
      string folder = Path.Combine(Root, i_Name);
      Directory.CreateDirectory(folder);
      string updates = "";
      foreach (string version in i_Versions)
        updates += string.Format("<Update><Version>{0}</Version><RemoteDownloadInfoFilename>Info{1}.xml</RemoteDownloadInfoFilename></Update>", version, new Version(version).Build);
      // The attributes are inserted as raw text; an empty string leaves "<Updates >".
      File.WriteAllText(Path.Combine(folder, "Updates.xml"), string.Format("<Updates {0}>{1}</Updates>", i_Attributes, updates));
      foreach (string build in new[] { "100", "200", "300" })
      {
        File.WriteAllText(Path.Combine(folder, "Info" + build + ".xml"), Info(i_Name + " " + build, "setup" + build + ".exe", "setup" + build + ".exe", "1.0." + build + ".0"));
        File.WriteAllText(Path.Combine(folder, "setup" + build + ".exe"), "package " + i_Name + " " + build);
      }
      File.WriteAllText(Path.Combine(folder, "base.exe"), "baseline package");
    }

    private static string Info(string i_DisplayName, string i_Remote, string i_Local, string i_Version)
    {
      return string.Format("<DownloadInfo><DisplayName>{0}</DisplayName><RemoteLocation>{1}</RemoteLocation><LocalFilename>{2}</LocalFilename><RemoteDate>2026-12-01</RemoteDate><RemoteVersion>{3}</RemoteVersion></DownloadInfo>", i_DisplayName, i_Remote, i_Local, i_Version);
    }

    private void Serve()
    {
      while (m_Listener.IsListening)
      {
        HttpListenerContext context;
        try
        {
          // Closing the listener in Dispose makes GetContext fail, and the caught
          // HttpListenerException ends this thread.
          context = m_Listener.GetContext();
        }
        catch (HttpListenerException)
        {
          return;
        }
        string path = Path.Combine(Root, context.Request.Url.Port == 80 ? "" : "other-port", Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/'));
        if (File.Exists(path))
        {
          byte[] bytes = File.ReadAllBytes(path);
          context.Response.ContentLength64 = bytes.Length;
          // The header carries the file's UTC write time in RFC1123 form, which GetFileTimeStamp
          // reads back.
          context.Response.Headers["Last-Modified"] = File.GetLastWriteTimeUtc(path).ToString("R");
          context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
        else
        {
          context.Response.StatusCode = 404;
        }
        // Close sends the response in both branches; a 404 goes out with no body.
        context.Response.Close();
      }
    }

    /// <summary>
    /// Settings for one or more of the served folders, each at the given current version.
    /// </summary>
    public CoreSettings Settings(string i_Version, params string[] i_Folders)
    {
      CoreSettings settings = new CoreSettings { Server = Server, RemoteUpdateFolders = new List<UpdateObject>() };
      foreach (string name in i_Folders)
        settings.RemoteUpdateFolders.Add(new UpdateObject { Name = name, CurrentVersion = new Version(i_Version), Settings = settings, LocalDestinationPath = NewLocalPath() });
      return settings;
    }

    public string NewLocalPath()
    {
      // The path is not created here. It lies inside Root, so Dispose removes it.
      return Path.Combine(Root, "local-" + Guid.NewGuid().ToString("N"), "Core");
    }

    public void Dispose()
    {
      // The listener is closed first, so Serve stops before the tree is deleted.
      m_Listener.Close();
      Directory.Delete(Root, true);
    }
  }

  /// <summary>
  /// xUnit creates one UpdateServer for all classes in the "server" collection and disposes it
  /// after they finish.
  /// </summary>
  [CollectionDefinition("server")]
  public class ServerCollection : ICollectionFixture<UpdateServer>
  {
  }
}
