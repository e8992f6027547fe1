using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

// The tests share the program's data folder and registry key, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace eQSLMaster.Tests
{
    /// <summary>
    /// Starts the eQSL.cc stand-in from stubs/ once for the whole run, on a free loopback port, and
    /// points EQSL_URL at it before WebModel first reads it. Every test class that makes a WebModel
    /// calls Start in its constructor.
    /// </summary>
    public static class StubServer
    {
        private static readonly Lazy<string> mUrl = new Lazy<string>(Launch);

        public static string Start()
        {
            return mUrl.Value;
        }

        public static WebModel LoggedIn(string callsign = "EA4XYZ", string password = "radio73")
        {
            Start();
            WebModel model = new WebModel();
            Assert.True(model.Login(callsign, password));
            return model;
        }

        public static string DataPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "eQSLMaster"); }
        }

        private static string Launch()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();

            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            }
            Process stub = Process.Start(new ProcessStartInfo("python3", "eqsl_stub.py " + port)
            {
                WorkingDirectory = Path.Combine(dir, "stubs"),
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            AppDomain.CurrentDomain.DomainUnload += (sender, e) => stub.Kill();
            stub.StandardOutput.ReadLine();

            // WebModel is not named in this method: Mono may initialise a class's statics when it
            // compiles a method that reads them.
            string url = "http://127.0.0.1:" + port;
            Environment.SetEnvironmentVariable("EQSL_URL", url);
            return url;
        }
    }
}
