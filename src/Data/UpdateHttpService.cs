/*
 * Fetches update files over HTTP from the server named in CoreSettings, with that setting's
 * username and password. Each remote address is Server, a slash, then the remote filename. The
 * probe methods send a full GET, read only the response headers, and turn any failure into a
 * sentinel value: -1, null or false. Downloads go through a WebClient in three styles: blocking,
 * callback-based, or wrapped in a Task.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using WpfWebUpdaterMVVM.Model;

namespace WpfWebUpdaterMVVM.Data
{
  public class UpdateHttpService
  {
    private static HttpWebRequest CreateHttpWebRequest(CoreSettings i_Settings, string i_RemoteFilename)
    {
      // The parts are joined with a single slash and nothing is trimmed, so Server "S" and
      // filename "Core/Updates.xml" give "S/Core/Updates.xml".
      Uri packageUri = new Uri(i_Settings.Server + "/" + i_RemoteFilename);
      HttpWebRequest request = (HttpWebRequest)WebRequest.Create(packageUri);
      request.Method = "GET";
      // Each probe is a single request, so the connection is not kept open; the timeout is in
      // milliseconds, so 5000 gives up after five seconds.
      request.KeepAlive = false;
      request.Timeout = 5000;
      request.UserAgent = @"Rentedor Update Client";
      request.Credentials = new NetworkCredential(i_Settings.Username, i_Settings.Password);
      request.PreAuthenticate = true;
      return request;
    }

    public static bool IsNetworkLikelyAvailable()
    {
      // This only reports whether some network interface is up, not whether the server can be
      // reached.
      return NetworkInterface.GetIsNetworkAvailable();
    }

    public static long GetFileSize(CoreSettings i_CoreSettings, string i_RemoteFilename)
    {
      long fileSize = -1;

      HttpWebRequest request = CreateHttpWebRequest(i_CoreSettings, i_RemoteFilename);

      try
      {
        using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
        {
          // ContentLength is -1 when the response has no length header, which looks the same to
          // callers as a failed request.
          fileSize = response.ContentLength;
        }
      }
      catch
      {
        fileSize = -1;
      }
      
      return fileSize;
    }

    public DateTime? GetFileTimeStamp(CoreSettings i_CoreSettings, string i_RemoteFilename)
    {
      DateTime lastModified;

      try
      {
        HttpWebRequest request = CreateHttpWebRequest(i_CoreSettings, i_RemoteFilename);

        using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
        {
          // If the response has no Last-Modified header, HttpWebResponse returns the current time
          // instead.
          lastModified = response.LastModified;
        }
      }
      catch
      {
        return null;
      }

      return lastModified;
    }


    public static bool RemoteFileExist(CoreSettings i_CoreSettings, string i_RemoteFilename)
    {
      bool exist = false;

      HttpWebRequest request = CreateHttpWebRequest(i_CoreSettings, i_RemoteFilename);

      try
      {
        using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
        {
          // GetResponse throws on 4xx and 5xx statuses, so those reach the catch; any other status
          // besides 200 also yields false.
          exist = response.StatusCode == HttpStatusCode.OK;
        }
      }
      catch
      {
        return false;
      }

      return exist;
    }

    public static WebClient CreateWebClient(CoreSettings i_CoreSettings)
    {
      WebClient webClient = new WebClient();
      webClient.Credentials = new NetworkCredential(i_CoreSettings.Username, i_CoreSettings.Password);
      return webClient;
    }

    public static void DownloadFile(CoreSettings i_CoreSettings, string i_RemoteFullFilename, string i_LocalFullFilename)
    {
      using (WebClient webClient = CreateWebClient(i_CoreSettings))
      {
        Uri address = new Uri(i_CoreSettings.Server + "/" + i_RemoteFullFilename);
        // This blocks until the file is written and lets download exceptions reach the caller.
        webClient.DownloadFile(address, i_LocalFullFilename);
      }
    }

    public static void DownloadFileAsync(CoreSettings i_CoreSettings, string i_RemoteFullFilename, string i_LocalFullFilename, object i_UserData, AsyncCompletedEventHandler i_CompletedCallback)
    {
      WebClient webClient = CreateWebClient(i_CoreSettings);
      webClient.DownloadFileCompleted += i_CompletedCallback;
      // Handlers run in the order they were added, so the caller's callback finishes before the
      // client is disposed.
      webClient.DownloadFileCompleted += (i_Sender, i_E) => webClient.Dispose();
      Uri address = new Uri(i_CoreSettings.Server + "/" + i_RemoteFullFilename);

      webClient.DownloadFileAsync(address, i_LocalFullFilename, i_UserData);
    }

    // http://stackoverflow.com/questions/1158979/asynchronous-file-download-in-c-sharp-with-visual-studio-async-ctp

    public static Task<object> DownloadFileAsync(CoreSettings i_CoreSettings, string i_RemoteFullFilename, string i_LocalFullFilename, object i_UserData)
    {
      WebClient webClient = CreateWebClient(i_CoreSettings);
      TaskCompletionSource<object> tcs = new TaskCompletionSource<object>();

      webClient.DownloadFileCompleted += (i_Sender, i_E) => 
      {
        webClient.Dispose();
        // Cancellation is checked before Error, and on success the task's result is the i_UserData
        // passed in.
        if (i_E.Cancelled)
          tcs.SetCanceled();
        else if (i_E.Error != null)
          tcs.SetException(i_E.Error);
        else
          tcs.SetResult(i_E.UserState);
      };

      Uri address = new Uri(i_CoreSettings.Server + "/" + i_RemoteFullFilename);

      webClient.DownloadFileAsync(address, i_LocalFullFilename, i_UserData);

      return tcs.Task;
    }
  }
}
