/*
 * Checks that the update manager raises its update event only when the release server reports a
 * newer version. A local HttpListener answers every request with JSON whose version is the request
 * path. The address chosen in check therefore also chooses the reported version. check points the
 * settings at that address, creates a manager and waits first for its download address, then
 * briefly for the event.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using _velrobex.lib.application_update_manager;
using Xunit;

namespace Core.Tests
{
    public class UpdateTests
    {
        /// <summary>
        /// The release server is a local listener; the path asked for is the version it reports.
        /// </summary>
        [Fact]
        public void updateAvailableEventFiresOnlyForANewerRelease()
        {
            // Port 0 lets the system pick a free port, and the listener is stopped so HttpListener
            // can take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();

            using HttpListener server = new HttpListener();
            server.Prefixes.Add(url);
            server.Start();
            Task.Run(() =>
            {
                while (server.IsListening)
                {
                    HttpListenerContext context = server.GetContext();
                    // A request for /999.0/ reports version 999.0, with the download address under
                    // the same server.
                    string json = "{\"Currentversion\":\"" + context.Request.Url.AbsolutePath.Trim('/') + "\",\"DownloadURL\":\"" + url + "download\"}";
                    context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(json));
                    context.Response.Close();
                }
            });
            _exeliqo.Properties.Settings.Default["WaitBeforeRequestUpdateServer"] = 100;

            UpdateAvailableEventArgs newer = check(url + "999.0");
            Assert.Equal(new Version(999, 0), newer.NewVersion);
            Assert.Equal(new Uri(url + "download"), newer.DownloadURL);
            Assert.Null(check(url + "0.1"));
        }

        private static UpdateAvailableEventArgs check(string pReleaseServer)
        {
            _exeliqo.Properties.Settings.Default["ReleaseServerAdress"] = pReleaseServer;
            // TrySetResult ignores a later firing instead of throwing.
            TaskCompletionSource<UpdateAvailableEventArgs> fired = new TaskCompletionSource<UpdateAvailableEventArgs>();
            ApplicationUpdateManager manager = new ApplicationUpdateManager();
            manager.UpdateAvailableEvent += (s, e) => fired.TrySetResult(e);

            // The download address is read just before the versions are compared.
            Assert.True(SpinWait.SpinUntil(() => manager.DownloadURL != null, 10000));
            fired.Task.Wait(500);
            // Null when no event came within 500 ms after the download address appeared.
            return fired.Task.IsCompleted ? fired.Task.Result : null;
        }
    }
}
