/*
 * Each instance owns one stub-server child process and kills it on Dispose. A free port is found
 * by binding a TcpListener to port 0 and then releasing it. The constructor blocks until the stub
 * prints its first line, which it does only after it has started listening.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Tests
{
    /// <summary>
    /// Runs stubs/UploadServer under mono on a free 127.0.0.1 port, below the path /app/, with one
    /// template per listed file.
    /// </summary>
    sealed class UploadServer : IDisposable
    {
        public const string Username = "demo";
        public const string Password = "secret";

        private readonly Process process;

        public UploadServer(int serviceVersion, params string[] files)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://127.0.0.1:" + port + "/app/";
            UploadFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // Each file gets a fresh random template Guid, and the quotes keep a path that
            // contains spaces as one argument.
            var uploadList = string.Join(" ", files.Select(file => "\"" + Guid.NewGuid() + "=" + file + "\""));
            // The port argument carries "/app", so the stub's listener prefix ends in /app/ and
            // matches Url.
            process = Start("UploadServer.exe", string.Join(" ", port + "/app", Username, Password, "\"" + UploadFolder + "\"", serviceVersion, uploadList));
            process.StandardOutput.ReadLine();
        }

        public string Url { get; private set; }

        public string UploadFolder { get; private set; }

        public static Process Start(string exe, string arguments)
        {
            return Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
        }

        public void Dispose()
        {
            process.Kill();
        }
    }
}
