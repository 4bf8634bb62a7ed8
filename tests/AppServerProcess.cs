using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace KNmRdeliBD.Tests
{
    /// <summary>
    /// Runs the stand-in application server (stubs/AppServer) under Mono on a free loopback port and
    /// keeps the lines it prints.
    /// </summary>
    public class AppServerProcess : IDisposable
    {
        public const string User = "ana", Password = "secreto";
        public readonly string Port;
        readonly List<string> lines = new List<string>();
        Process process;

        public AppServerProcess()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            Start(Password);
        }

        /// <summary>
        /// Kills the server and starts a new one on the same port, accepting the given password.
        /// </summary>
        public void Start(string password)
        {
            Dispose();
            string root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "KNmRdeliBD.slnx")))
                root = Path.GetDirectoryName(root);
            process = new Process { StartInfo = new ProcessStartInfo("mono") { RedirectStandardOutput = true } };
            process.StartInfo.ArgumentList.Add(Path.Combine(root, "stubs/AppServer/bin/Debug/net48/AppServer.exe"));
            process.StartInfo.ArgumentList.Add(Port);
            process.StartInfo.ArgumentList.Add(User);
            process.StartInfo.ArgumentList.Add(password);
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
            process.Start();
            process.BeginOutputReadLine();
            if (WaitForLine("listening on " + Port))
                return;
            Dispose();
            throw new InvalidOperationException("the stand-in server did not start");
        }

        /// <summary>
        /// Waits until the server has printed the line; false after thirty seconds.
        /// </summary>
        public bool WaitForLine(string line)
        {
            for (int i = 0; i < 300; i++)
            {
                lock (lines)
                    if (lines.Contains(line))
                        return true;
                Thread.Sleep(100);
            }
            return false;
        }

        /// <summary>
        /// A client that has set the server and logged in.
        /// </summary>
        public KNmRdeli Login()
        {
            var client = new KNmRdeli();
            client.Set_Appserver("localhost", Port);
            Assert.Equal(0, client.ProgramLogin(new object[] { User, Password }, out _, out _));
            return client;
        }

        public void Dispose()
        {
            if (process == null)
                return;
            process.Kill();
            process.WaitForExit();
            lock (lines)
                lines.Clear();
        }
    }
}
