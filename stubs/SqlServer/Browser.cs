// Stands in for the SQL Server Browser: answers the SQL Server Resolution Protocol requests
// CLNT_BCAST_EX (0x02) and CLNT_UCAST_EX (0x03) on UDP 127.0.0.1:1434 with one SVR_RESP that
// names this instance (ServerName, InstanceName, IsClustered, Version and its tcp port).
using System.Net;
using System.Net.Sockets;
using System.Text;

internal static class Browser
{
    public static void Start(string serverName, string instanceName, int tcpPort)
    {
        UdpClient udp;
        try { udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 1434)); }
        catch (SocketException ex)
        {
            // Another stand-in already answers on 1434.
            Console.WriteLine("Browser: UDP 127.0.0.1:1434 not bound, not answering (" + ex.Message + ")");
            return;
        }

        byte[] data = Encoding.UTF8.GetBytes($"ServerName;{serverName};InstanceName;{instanceName};IsClustered;No;Version;12.0.2000.8;tcp;{tcpPort};;");
        byte[] response = new byte[3 + data.Length];
        response[0] = 0x05; // SVR_RESP
        response[1] = (byte)data.Length;
        response[2] = (byte)(data.Length >> 8);
        data.CopyTo(response, 3);

        new Thread(() =>
        {
            while (true)
            {
                IPEndPoint client = null;
                byte[] request;
                try { request = udp.Receive(ref client); }
                catch (SocketException) { continue; }
                if (request.Length > 0 && (request[0] == 0x02 || request[0] == 0x03)) { udp.Send(response, response.Length, client); }
            }
        }) { IsBackground = true }.Start();
    }
}
