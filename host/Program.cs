// The start of the back end: hosts AnalyticsDb and UtilitiesClass as WCF services and constructs
// MasterDb, all from the appSettings of app.config.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using System.Xml;
using BELMEVEL.Analytics.BusinessObjects;
using BELMEVEL.Analytics.Interfaces;

namespace BELMEVEL.Analytics.Host
{
    public static class Program
    {
        // Mono's WCF answers the requests to one address one after another, so the Utilities address is
        // a relay that hands each request to a free one of these endpoints of the one UtilitiesClass.
        private const int UtilitiesEndpoints = 4;

        static void Main()
        {
            IDisposable[] parts = Start(ConfigurationManager.AppSettings);
            Console.WriteLine(ConfigurationManager.AppSettings["AnalyticsDbAddress"]);
            Console.WriteLine(ConfigurationManager.AppSettings["UtilitiesAddress"]);
            Console.WriteLine("Press Enter to stop.");
            // Without a console (started in the background) run until the process is ended (SIGTERM).
            if (Console.ReadLine() == null) { Thread.Sleep(Timeout.Infinite); }
            foreach (IDisposable part in parts) { part.Dispose(); }
        }

        /// <summary>
        /// Constructs MasterDb and opens both services; one UtilitiesClass answers every call, calls
        /// running at the same time, so ConvertSiteMax and ConvertSiteCount see a running ConvertSiteSQL.
        /// </summary>
        public static IDisposable[] Start(NameValueCollection settings)
        {
            new MasterDb(settings["MasterSqlServer"], bool.Parse(settings["MasterUseNTSecurity"]), settings["MasterSqlLoginId"],
                settings["MasterSqlPassword"], settings["MasterDatabase"], bool.Parse(settings["EnableLogging"]));

            BasicHttpBinding binding = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue, MaxBufferSize = int.MaxValue, ReaderQuotas = XmlDictionaryReaderQuotas.Max, HostNameComparisonMode = HostNameComparisonMode.Exact };

            ServiceHost analytics = new ServiceHost(typeof(AnalyticsDb));
            analytics.AddServiceEndpoint(typeof(iAnalyticsDb), binding, settings["AnalyticsDbAddress"]);

            // One ServiceHost for each endpoint: Mono hands every request of one ServiceHost to its first endpoint.
            UtilitiesClass instance = new UtilitiesClass();
            string address = settings["UtilitiesAddress"].TrimEnd('/') + "/";
            BlockingCollection<string> free = new BlockingCollection<string>();
            List<IDisposable> parts = new List<IDisposable> { analytics };
            analytics.Open();
            for (int index = 0; index < UtilitiesEndpoints; index++)
            {
                ServiceHost utilities = new ServiceHost(instance);
                ServiceBehaviorAttribute behavior = utilities.Description.Behaviors.Find<ServiceBehaviorAttribute>();
                behavior.InstanceContextMode = InstanceContextMode.Single;
                behavior.ConcurrencyMode = ConcurrencyMode.Multiple;
                ServiceEndpoint endpoint = utilities.AddServiceEndpoint(typeof(iUtilities), binding, address + index);
                // The operations say ReleaseInstanceMode.AfterCall, on which Mono makes a new instance for every call.
                foreach (OperationDescription operation in endpoint.Contract.Operations)
                {
                    operation.Behaviors.Find<OperationBehaviorAttribute>().ReleaseInstanceMode = ReleaseInstanceMode.None;
                }
                utilities.Open();
                parts.Add(utilities);
                free.Add(address + index);
            }

            ServicePointManager.DefaultConnectionLimit = 100;
            // Each running call and its relay hold a pool thread until it ends; Mono adds threads only slowly,
            // so a ConvertSiteCount arriving during a ConvertSiteSQL would otherwise wait for seconds.
            ThreadPool.SetMinThreads(50, 50);
            HttpListener relay = new HttpListener();
            relay.Prefixes.Add(address);
            relay.Start();
            parts.Insert(0, relay);
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = relay.GetContext();
                        ThreadPool.QueueUserWorkItem(state => Forward(context, free));
                    }
                }
                catch (HttpListenerException) { } // the relay was closed
                catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
            return parts.ToArray();
        }

        // Passes one SOAP request to a free Utilities endpoint and its answer (faults included) back.
        private static void Forward(HttpListenerContext context, BlockingCollection<string> free)
        {
            string target = free.Take();
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(target);
                request.Proxy = null;
                request.Method = context.Request.HttpMethod;
                request.ContentType = context.Request.ContentType;
                request.Headers["SOAPAction"] = context.Request.Headers["SOAPAction"];
                request.Timeout = request.ReadWriteTimeout = Timeout.Infinite;
                if (context.Request.HasEntityBody)
                {
                    using (Stream body = request.GetRequestStream()) { context.Request.InputStream.CopyTo(body); }
                }
                HttpWebResponse response;
                try { response = (HttpWebResponse)request.GetResponse(); }
                catch (WebException ex) when (ex.Response != null) { response = (HttpWebResponse)ex.Response; }
                using (response)
                {
                    context.Response.StatusCode = (int)response.StatusCode;
                    context.Response.ContentType = response.ContentType;
                    response.GetResponseStream().CopyTo(context.Response.OutputStream);
                }
                context.Response.Close();
            }
            catch (Exception) { context.Response.Abort(); } // the client or the endpoint went away
            finally { free.Add(target); }
        }
    }
}
