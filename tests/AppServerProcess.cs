/*
 * Starts AppServer.exe under mono as a child process and gathers its standard output into Lines
 * under a lock. The constructor fixes Port once, so Kill followed by Start restarts the server on
 * the same port while Lines keeps the older output. Start returns at the first output event, which
 * also fires with null when output ends, and fails the test after 30 seconds. AppServerCollection
 * makes xUnit share one instance across the AppServer collection and dispose it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace KNmRnenoBD.Tests
{
    /// <summary>
    /// Runs the stand-in application server as its own process, as the README starts it,
    /// serving the providers "Clientes" and "Pedidos", and keeps the lines it prints.
    /// </summary>
    public class AppServerProcess : IDisposable
    {
        public readonly string Port;
        public readonly List<string> Lines = new List<string>();
        private Process process;

        public AppServerProcess()
        {
            // Port 0 lets the system choose a free loopback port, which is read and then released
            // for the server process to bind.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Port = ((IPEndPoint)free.LocalEndpoint).Port.ToString();
            free.Stop();
            Start();
        }

        public void Start()
        {
            process = new Process();
            process.StartInfo = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppServer.exe") + "\" " + Port + " Clientes Pedidos")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            ManualResetEvent listening = new ManualResetEvent(false);
            process.OutputDataReceived += (sender, e) =>
            {
                lock (Lines)
                {
                    if (e.Data != null) Lines.Add(e.Data);
                }
                listening.Set();
            };
            process.Start();
            process.BeginOutputReadLine();
            Assert.True(listening.WaitOne(30000), "the stand-in server did not start");
        }

        /// <summary>Waits up to ten seconds for a printed line that holds the text.</summary>
        public bool Printed(string text)
        {
            // 100 checks 100 ms apart make up the ten seconds.
            for (int i = 0; i < 100; i++)
            {
                lock (Lines)
                {
                    if (Lines.Exists(line => line.Contains(text))) return true;
                }
                Thread.Sleep(100);
            }
            return false;
        }

        public void Kill()
        {
            // Process.Kill throws once the process has exited, so this check lets a test kill the
            // server and Dispose run afterwards.
            if (!process.HasExited) process.Kill();
            process.WaitForExit();
        }

        public void Dispose()
        {
            Kill();
        }
    }

    [CollectionDefinition("AppServer")]
    public class AppServerCollection : ICollectionFixture<AppServerProcess>
    {
    }
}
