/*
 * Runs the site in a separate bash process (stubs/Site/start.sh, started from the repository root)
 * on a free port. It waits until the site answers, and xUnit shares one instance across the Site
 * collection. The constructor polls BaseUrl + "web.config" every 500 ms up to 120 times, which is
 * about a minute. On timeout it stops the process and throws. Dispose sends SIGTERM through kill
 * and waits up to ten seconds for the exit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace QuataTor.Tests
{
    /// <summary>Starts the built site the README's way on a free port, and stops it by process id.</summary>
    public sealed class SiteFixture : IDisposable
    {
        private readonly Process _server;

        public SiteFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // The listener is only used to learn a free port number. It is stopped so the script
            // can bind that port itself.
            listener.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/sites/quavator/";
            _server = Process.Start(new ProcessStartInfo("bash", "stubs/Site/start.sh " + port)
            {
                WorkingDirectory = RepoRoot,
                UseShellExecute = false,
            });
            using (var client = new HttpClient())
            {
                for (int i = 0; i < 120; i++)
                {
                    try
                    {
                        // Any status except 502 Bad Gateway counts as started. Connection failures
                        // come out of .Result as an AggregateException and are retried.
                        if (client.GetAsync(BaseUrl + "web.config").Result.StatusCode != HttpStatusCode.BadGateway)
                            return;
                    }
                    catch (AggregateException) { }
                    Thread.Sleep(500);
                }
            }
            // Stops the process before throwing, because xUnit never calls Dispose on a fixture
            // whose constructor failed.
            Dispose();
            throw new InvalidOperationException("The site did not start.");
        }

        public string BaseUrl { get; }

        public static string RepoRoot
        {
            get
            {
                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                // Walks up from the test binary folder to the one containing QuataTor.slnx. If
                // none exists, dir becomes null past the root and dir.FullName throws
                // NullReferenceException.
                while (!File.Exists(Path.Combine(dir.FullName, "QuataTor.slnx")))
                    dir = dir.Parent;
                return dir.FullName;
            }
        }

        public static string SiteFolder => Path.Combine(RepoRoot, "out", "site");

        public void Dispose()
        {
            Process.Start("kill", "-TERM " + _server.Id).WaitForExit();
            _server.WaitForExit(10000);
        }
    }

    [CollectionDefinition("Site")]
    public class SiteCollection : ICollectionFixture<SiteFixture>
    {
    }
}
