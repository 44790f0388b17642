/*
 * Helpers for the test processes. They find the repository root, pick a free loopback port, start
 * a built project with dotnet and wait until its port accepts connections, set up a socat pty pair
 * for a serial scale, and kill processes. The projects must already be built under the
 * repository's stubs folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Zensaro.Tests
{
    /// <summary>
    /// Starts the stand-ins from their build output and stops them again.
    /// </summary>
    public static class StandIns
    {
        /// <summary>
        /// Computed once, on first use of the class.
        /// </summary>
        public static readonly string Root = FindRoot();

        private static string FindRoot()
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries until a folder holds Zensaro.slnx; if none does,
            // GetDirectoryName returns null at the root and Path.Combine throws.
            while (!File.Exists(Path.Combine(dir, "Zensaro.slnx")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }

        public static int FreePort()
        {
            // Port 0 lets the OS pick a free port, and stopping the listener frees it for the
            // process that will bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Runs a net10 stand-in with dotnet and waits until its port answers.</summary>
        public static Process StartDotnet(string project, int port, string args)
        {
            // Expects the project's Debug net10.0 build output under stubs/{project}.
            var dll = Path.Combine(Root, "stubs", project, "bin", "Debug", "net10.0", project + ".dll");
            var proc = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" {args}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            // Both streams are redirected and drained with empty handlers so that full pipe
            // buffers never block the child process.
            proc.OutputDataReceived += (s, e) => { };
            proc.ErrorDataReceived += (s, e) => { };
            proc.BeginOutputReadLine();
            proc.BeginErrorReadLine();
            WaitForPort(port);
            return proc;
        }

        public static void WaitForPort(int port)
        {
            // 200 tries 100 ms apart give the process about 20 seconds to start listening.
            for (int i = 0; i < 200; i++)
            {
                try
                {
                    // A successful connect is enough; the client is disposed at once.
                    using (var client = new TcpClient("127.0.0.1", port))
                        return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new TimeoutException("Stand-in on port " + port + " did not start");
        }

        /// <summary>
        /// A serial scale: a socat pty pair, the scale writing at scaleSide and the port to open at
        /// scaleSide + "-port".
        /// </summary>
        public static Process StartScalePty(string scaleSide)
        {
            // Two linked raw ptys with echo off, so bytes written at scaleSide come out at
            // scaleSide-port unchanged.
            var socat = Process.Start(new ProcessStartInfo("socat",
                $"pty,raw,echo=0,link={scaleSide}-port pty,raw,echo=0,link={scaleSide}") { UseShellExecute = false });
            // Waits up to 5 seconds for both links to appear, then returns the process whether or
            // not they did.
            for (int i = 0; i < 50 && !(File.Exists(scaleSide + "-port") && File.Exists(scaleSide)); i++)
                Thread.Sleep(100);
            return socat;
        }

        public static void Stop(Process proc)
        {
            // Kills only a process still running; InvalidOperationException is ignored so Stop can
            // also be called on one that is already gone.
            try { if (!proc.HasExited) proc.Kill(); } catch (InvalidOperationException) { }
        }
    }
}
