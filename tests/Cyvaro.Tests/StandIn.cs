/*
 * Shared base for the server fixtures. It creates a scratch folder, starts python3 with the script
 * path, the port and the output path, and returns only once the port accepts a TCP connection.
 * Dispose stops the process before deleting the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace Cyvaro.Tests
{
    /// <summary>
    /// Starts one of the Python stand-ins under stubs/ on a free port of 127.0.0.1 with a scratch
    /// folder, and stops it when disposed.
    /// </summary>
    public abstract class StandIn : IDisposable
    {
        private readonly Process process;
        /// <summary>
        /// Field initializers run before the constructor body, so Port and Folder are set before
        /// the script starts.
        /// </summary>
        public readonly int Port = MPTHTTPCleintTests.FreePort();
        public readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        protected StandIn(string script, string output)
        {
            Directory.CreateDirectory(Folder);
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binary folder until it finds BackEnd.sln. TrimEnd lets
            // GetDirectoryName step up one level, not just drop a trailing slash.
            while (!File.Exists(Path.Combine(root, "BackEnd.sln")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            process = Process.Start(new ProcessStartInfo("python3",
                "\"" + Path.Combine(root, "stubs", script) + "\" " + Port + " \"" + Path.Combine(Folder, output) + "\"")
                { UseShellExecute = false });
            // Polls up to 100 times, 100 ms apart, so a script that never listens fails after
            // about ten seconds.
            for (int i = 0; i < 100; i++)
            {
                try { new TcpClient("127.0.0.1", Port).Close(); return; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            throw new TimeoutException(script + " did not start");
        }

        public void Dispose()
        {
            // Kill and wait before deleting, so the script is no longer writing into the folder.
            process.Kill();
            process.WaitForExit();
            Directory.Delete(Folder, true);
        }
    }
}
