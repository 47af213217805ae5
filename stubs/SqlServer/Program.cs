// Stands in for SQL Server (with its master and msdb databases) for the back end's System.Data.SqlClient
// calls: TDS 7.4 on 127.0.0.1, each database kept as an SQLite file in the data folder, the stored
// procedures written in SQLite's SQL in procedures.sql.
// Usage: dotnet run --project stubs/SqlServer -- [--port 1433] [--data DIR]
using System.Net;
using System.Net.Sockets;

int port = 1433;
string data = Path.Combine(Path.GetTempPath(), "SqlServerStandIn");
for (int i = 0; i + 1 < args.Length; i += 2)
{
    if (args[i] == "--port") port = int.Parse(args[i + 1]);
    else if (args[i] == "--data") data = args[i + 1];
}
Databases.Init(data, Path.Combine(AppContext.BaseDirectory, "procedures.sql"));
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Browser.Start(Environment.MachineName, "MSSQLSERVER", port);
Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1,{port}; databases in {data}");
while (true)
{
    var client = listener.AcceptTcpClient();
    new Thread(() => new TdsSession(client).Run()) { IsBackground = true }.Start();
}
