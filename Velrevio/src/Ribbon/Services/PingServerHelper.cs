/*
 * CheckServerStatus sends a web request to a URL on a background task and reports through the
 * callback whether the server answered. A 200 OK response or a 401 error response counts as
 * reachable, and any other outcome gives false. The callback is posted to
 * Application.Current.Dispatcher, so a WPF Application must exist when the task finishes.
 */
using System;
using System.Net;
using System.Windows;
using System.Threading.Tasks;

namespace Velrevio.Ribbon.Services
{
    public static class PingServerHelper
    {
        public static long PingServer(string url)
        {
            return -1;
        }

        public static void CheckServerStatus(string url, Action<bool> updateStatus)
        {
            Task.Factory.StartNew(
                () =>
                {
                    bool result = true;
                    try
                    {
                        WebRequest wReq = WebRequest.Create(url);
                        // Limits the wait to 3000 ms, so an unreachable host reports false after
                        // about three seconds.
                        wReq.Timeout = 3000;
                        using (HttpWebResponse rsp = (HttpWebResponse) wReq.GetResponse())
                        {
                            result = rsp != null && rsp.StatusCode == HttpStatusCode.OK;
                        }
                    }
                    catch (WebException webException)
                    {
                        HttpWebResponse errorResponse = webException.Response as HttpWebResponse;
                        // A 401 still proves the server answered; it only requires credentials.
                        result = errorResponse != null && errorResponse.StatusCode == HttpStatusCode.Unauthorized;
                        // Closes the error response so its connection is released.
                        if (webException.Response != null) webException.Response.Close();
                    }
                    catch
                    {
                        result = false;
                    }
                    
                    // BeginInvoke queues the callback on the UI thread without blocking this task,
                    // so updateStatus may safely touch UI elements.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => updateStatus(result)));
                }
            );
        }
    }
}
