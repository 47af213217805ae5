using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Net.Sockets;
using System.Text;
using BELMEVEL.Analytics.Logging;

namespace BELMEVEL.Analytics.BusinessObjects
{
    /// <summary>
    /// Lists the SQL Server instances that answer the SQL Server Resolution Protocol: sends the
    /// CLNT_BCAST_EX request to UDP port 1434 of the appSetting "SqlBrowserAddress" (the broadcast
    /// address when it is unset) and gathers the SVR_RESP answers for a short while.
    /// </summary>
    internal class SqlServerLocator
    {
        private const string ClassName = "BELMEVEL.Analytics.BusinessObjects.SqlServerLocator";
        private const int BrowserPort = 1434;
        private const int WaitMilliseconds = 1000;

        /// <summary>
        /// Returns "host" for a default instance and "host\instance" for a named one, each once.
        /// </summary>
        internal string[] GetServers()
        {
            DateTime start = DateTime.Now; const string methodName = "GetServers";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName); }

            try
            {
                string setting = ConfigurationManager.AppSettings["SqlBrowserAddress"];
                IPAddress address = string.IsNullOrEmpty(setting) ? IPAddress.Broadcast : IPAddress.Parse(setting);
                List<string> servers = new List<string>();

                using (UdpClient client = new UdpClient())
                {
                    client.EnableBroadcast = true;
                    client.Send(new byte[] { 0x02 }, 1, new IPEndPoint(address, BrowserPort)); // CLNT_BCAST_EX

                    DateTime until = DateTime.Now.AddMilliseconds(WaitMilliseconds);
                    while (DateTime.Now < until)
                    {
                        client.Client.ReceiveTimeout = Math.Max(1, (int)(until - DateTime.Now).TotalMilliseconds);
                        IPEndPoint from = null;
                        byte[] answer;
                        try { answer = client.Receive(ref from); }
                        catch (SocketException) { break; } // the time is up

                        // SVR_RESP: 0x05, RESP_SIZE (2 bytes, little-endian), RESP_DATA made of
                        // "ServerName;host;InstanceName;name;IsClustered;No;Version;v;tcp;port;;" per instance.
                        if (answer.Length < 3 || answer[0] != 0x05) { continue; }
                        string data = Encoding.Default.GetString(answer, 3, Math.Min(answer.Length - 3, answer[1] | (answer[2] << 8)));
                        foreach (string instance in data.Split(new string[] { ";;" }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            string host = null, name = null;
                            string[] parts = instance.Split(';');
                            for (int i = 0; i + 1 < parts.Length; i += 2)
                            {
                                if (parts[i].Equals("ServerName", StringComparison.OrdinalIgnoreCase)) { host = parts[i + 1]; }
                                else if (parts[i].Equals("InstanceName", StringComparison.OrdinalIgnoreCase)) { name = parts[i + 1]; }
                            }
                            if (string.IsNullOrEmpty(host)) { continue; }
                            string server = string.IsNullOrEmpty(name) || name.Equals("MSSQLSERVER", StringComparison.OrdinalIgnoreCase) ? host : host + "\\" + name;
                            if (!servers.Contains(server)) { servers.Add(server); }
                        }
                    }
                }

                return servers.ToArray();
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }
    }
}
