using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace BELMEVEL.Analytics.Tests
{
    /// <summary>
    /// Ties the fixture to the collection name, so xUnit creates it once for all test classes
    /// marked with that collection.
    /// </summary>
    [CollectionDefinition("SqlServer")]
    public class SqlServerCollection : ICollectionFixture<SqlServerFixture> { }

    // Starts the SQL Server stand-in (stubs/SqlServer) on a free port with a fresh data folder.
    public class SqlServerFixture : IDisposable
    {
        private readonly Process _process;
        public int Port { get; }
        public string Server => "127.0.0.1," + Port;
        public string DataFolder { get; }
        public string Login => "sa";
        public string Password => "sa";

        public SqlServerFixture()
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "BELMEVEL.Analytics.slnx"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            var dll = Path.Combine(dir, "stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll");
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            DataFolder = Path.Combine(Path.GetTempPath(), "sqlstub-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataFolder);
            _process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --port {Port} --data \"{DataFolder}\"") { UseShellExecute = false });
            // Polls for about 30 seconds (300 tries, 100 ms apart) and returns from the
            // constructor on the first successful connect.
            for (var i = 0; i < 300; i++)
            {
                try { using (var c = new TcpClient()) { c.Connect(IPAddress.Loopback, Port); return; } }
                catch (SocketException) { Thread.Sleep(100); }
            }
            throw new InvalidOperationException("SQL Server stand-in did not start: " + dll);
        }

        public void Dispose()
        {
            // Kill throws InvalidOperationException when the process has already exited, and that
            // exception is ignored.
            try { _process.Kill(); _process.WaitForExit(5000); } catch (InvalidOperationException) { }
            try { Directory.Delete(DataFolder, true); } catch (IOException) { }
        }
    }
}
