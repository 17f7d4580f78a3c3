using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace _velrobex.lib.application_update_manager {
    /// <summary>
    /// Set the delegate for the UpdateAvailableEvent.
    /// </summary>
    public delegate void UpdateAvailableEventHandler(object source, UpdateAvailableEventArgs e);

    /// <summary>
    /// EventArgs containing the information about
    /// the new version and the source of the update (a download URL)
    /// </summary>
    public class UpdateAvailableEventArgs : EventArgs {
        /// <summary>
        /// the available version
        /// </summary>
        /// <returns>Version</returns>
        public Version NewVersion { get; private set; }

        /// <summary>
        /// the source where this new version can be downloaded
        /// </summary>
        /// <returns>Uri url</returns>
        public Uri DownloadURL { get; private set; }

        public UpdateAvailableEventArgs(Version pNewVersion, Uri pDownloadURL) {
            this.NewVersion = pNewVersion;
            this.DownloadURL = pDownloadURL;
        }
    }

    /// <summary>
    /// Application update manager.
    /// It queries an update server and invokes events, in case of a new version is available.
    /// </summary>
    public class ApplicationUpdateManager {
        /// <summary>
        /// this event indicates, if a new version is available
        /// it also contains the new version and the source of the update (an URL to the new version to download)
        /// </summary>
        public event UpdateAvailableEventHandler UpdateAvailableEvent;

        /// <summary>
        /// the current version of the release on the release server
        /// </summary>
        public Version CurrentReleaseVersion { get; private set; }

        /// <summary>
        /// the version of the current product
        /// </summary>
        public Version CurrentProductVersion { get; private set; }

        /// <summary>
        /// the download URL of the current version
        /// </summary>
        public Uri DownloadURL { get; private set; } = null;

        /// <summary>
        /// starts the update query in an own thread
        /// </summary>
        public ApplicationUpdateManager() {
            // The version compared against the release server is the version of this executing
            // assembly.
            this.CurrentProductVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

            // Runs the query on a task so construction does not block; results arrive later
            // through UpdateAvailableEvent and the properties.
            System.Threading.Tasks.Task t = new System.Threading.Tasks.Task(this.RequestCurrentVersion);
            t.Start();
        }

        /// <summary>
        /// private class for deserialization
        /// </summary>
        private class ReleaseInfo_t {
            public String Currentversion { get; set; }
            public String DownloadURL { get; set; }
        }

        /// <summary>
        /// Query the update server
        /// </summary>
        private async void RequestCurrentVersion() {
            HttpClient client = new HttpClient();
            Uri uri = new Uri(_exeliqo.Properties.Settings.Default.ReleaseServerAdress);

            // Blocks the task thread for the configured delay before the request.
            System.Threading.Thread.Sleep(_exeliqo.Properties.Settings.Default.WaitBeforeRequestUpdateServer);

            try {
                HttpResponseMessage response = await client.GetAsync(uri);

                // Any status other than 200 ends the check silently, with no event and the
                // properties left unset.
                if (response.StatusCode != System.Net.HttpStatusCode.OK) {
                    return;
                }

                String CurrentReleaseInfoJSON = await response.Content.ReadAsStringAsync();
                ReleaseInfo_t CurrentReleaseInfo = JsonConvert.DeserializeObject<ReleaseInfo_t>(CurrentReleaseInfoJSON);

                // Throws on a missing or malformed version string; the outer catch then reports it
                // as a connection failure.
                this.CurrentReleaseVersion = new Version(CurrentReleaseInfo.Currentversion);

                // An invalid download URL does not stop the check; the event then carries a null
                // DownloadURL.
                try {
                    this.DownloadURL = new Uri(CurrentReleaseInfo.DownloadURL);
                }
                catch {
                    Console.WriteLine("Could not resolve download URL.");
                }

                // The event is raised only when the server version is strictly newer, and it may
                // fire on a thread pool thread.
                if (this.CurrentReleaseVersion > this.CurrentProductVersion) {
                    Console.WriteLine("New version " + this.CurrentReleaseVersion.ToString() + " available!");
                    this.UpdateAvailableEvent?.Invoke(this, new UpdateAvailableEventArgs(this.CurrentReleaseVersion, this.DownloadURL));
                }
            }
            catch {
                Console.WriteLine("Could not establish connection to update server.");
            }
        }
    }
}
