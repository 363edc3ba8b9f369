/*
 * Runs UpdateHttpService's static helpers against files that UpdateServer serves. It covers size,
 * last-modified stamp, existence, the web client's credentials, and the synchronous, awaitable and
 * callback downloads, then checks what each helper reports for a missing file. The "server"
 * collection lets these tests share one server without running in parallel with the other tests in
 * that collection.
 */
using System.IO;
using System.Net;
using System.Threading.Tasks;
using WpfWebUpdaterMVVM.Data;
using WpfWebUpdaterMVVM.Model;
using Xunit;

namespace WebUpdaterExtensions.Tests
{
  [Collection("server")]
  public class UpdateHttpServiceTests
  {
    private readonly UpdateServer m_Server;
    /// <summary>
    /// The user and password set here are expected on the client's NetworkCredential, as the user
    /// name check shows.
    /// </summary>
    private readonly CoreSettings m_Settings = new CoreSettings { Server = UpdateServer.Server, Username = "user", Password = "secret" };

    public UpdateHttpServiceTests(UpdateServer i_Server)
    {
      m_Server = i_Server;
    }

    [Fact]
    public async Task Helpers_ReadAndDownloadAServedFile()
    {
      string served = Path.Combine(m_Server.Root, "Core", "setup200.exe");
      Assert.Equal(new FileInfo(served).Length, UpdateHttpService.GetFileSize(m_Settings, "Core/setup200.exe"));
      // Both sides are formatted as RFC1123 ("R"), which keeps whole seconds only, the same
      // precision as the Last-Modified header the server sends.
      Assert.Equal(File.GetLastWriteTimeUtc(served).ToString("R"), new UpdateHttpService().GetFileTimeStamp(m_Settings, "Core/setup200.exe").Value.ToUniversalTime().ToString("R"));
      Assert.True(UpdateHttpService.RemoteFileExist(m_Settings, "Core/setup200.exe"));
      Assert.Equal("user", ((NetworkCredential)UpdateHttpService.CreateWebClient(m_Settings).Credentials).UserName);
      // The port in Server must reach the URL: the server maps any port other than 80 to the
      // other-port folder, so only.exe is found only on 8080.
      CoreSettings otherPort = new CoreSettings { Server = UpdateServer.OtherPortServer };
      Assert.Equal(new FileInfo(Path.Combine(m_Server.Root, "other-port", "only.exe")).Length, UpdateHttpService.GetFileSize(otherPort, "only.exe"));
      Assert.True(UpdateHttpService.RemoteFileExist(otherPort, "only.exe"));

      string local = m_Server.NewLocalPath();
      Directory.CreateDirectory(local);
      UpdateHttpService.DownloadFile(m_Settings, "Core/setup200.exe", Path.Combine(local, "a.exe"));
      Assert.Equal("package Core 200", File.ReadAllText(Path.Combine(local, "a.exe")));

      // The awaitable overload's task completes with the user state that was passed in.
      Assert.Equal("state", await UpdateHttpService.DownloadFileAsync(m_Settings, "Core/setup200.exe", Path.Combine(local, "b.exe"), "state"));
      Assert.Equal("package Core 200", File.ReadAllText(Path.Combine(local, "b.exe")));

      TaskCompletionSource<object> completed = new TaskCompletionSource<object>();
      // The callback overload reports through its event args; the handler completes the task with
      // the error if there is one, otherwise with the user state.
      UpdateHttpService.DownloadFileAsync(m_Settings, "Core/setup200.exe", Path.Combine(local, "c.exe"), "state", (i_Sender, i_E) => completed.SetResult(i_E.Error ?? i_E.UserState));
      Assert.Equal("state", await completed.Task);
      Assert.Equal("package Core 200", File.ReadAllText(Path.Combine(local, "c.exe")));
    }

    [Fact]
    public async Task Helpers_ReportAMissingFile()
    {
      // A missing file gives -1 for size, null for the time stamp and false for existence, while
      // the async download fails with WebException after the server's 404.
      Assert.Equal(-1, UpdateHttpService.GetFileSize(m_Settings, "Core/missing.exe"));
      Assert.Null(new UpdateHttpService().GetFileTimeStamp(m_Settings, "Core/missing.exe"));
      Assert.False(UpdateHttpService.RemoteFileExist(m_Settings, "Core/missing.exe"));
      await Assert.ThrowsAsync<WebException>(() => UpdateHttpService.DownloadFileAsync(m_Settings, "Core/missing.exe", Path.Combine(m_Server.Root, "missing.exe"), null));
    }
  }
}
