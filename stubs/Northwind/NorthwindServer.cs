// Stand-in for the public Northwind OData service: a small HTTP server on 127.0.0.1 that answers
// Customers('ID') requests, also when they reach it as proxy requests, with {"d": {...}} from
// Customers.json, and 404 for an unknown customer.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Northwind
{
    public static class NorthwindServer
    {
        private static readonly JObject Customers = LoadCustomers();

        public static int Main(string[] args)
        {
            var listener = new TcpListener(IPAddress.Loopback, args.Length > 0 ? int.Parse(args[0]) : 8081);
            listener.Start();
            Console.WriteLine("Northwind stand-in on http://127.0.0.1:{0}/", ((IPEndPoint)listener.LocalEndpoint).Port);
            Serve(listener);
            return 0;
        }

        /// <summary>Answers the listener's connections on a background thread until the listener stops.</summary>
        public static void Start(TcpListener listener)
        {
            new Thread(() => Serve(listener)) { IsBackground = true }.Start();
        }

        private static void Serve(TcpListener listener)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                using (client)
                    Answer(client.GetStream());
            }
        }

        private static void Answer(Stream connection)
        {
            var reader = new StreamReader(connection, Encoding.ASCII);
            string requestLine = reader.ReadLine() ?? "";
            while (!string.IsNullOrEmpty(reader.ReadLine()))
            {
            }
            string target = Uri.UnescapeDataString(requestLine.Split(' ').Length > 1 ? requestLine.Split(' ')[1] : "");
            // Any path without Customers('ID') gets 404. Query options such as $select are
            // ignored, unlike the real service.
            var id = Regex.Match(target, @"/Customers\('([^']*)'\)");
            var customer = id.Success ? Customers[id.Groups[1].Value] : null;
            int status = customer == null ? 404 : 200;
            var body = customer == null
                ? new JObject { ["odata.error"] = new JObject { ["code"] = "", ["message"] = new JObject { ["lang"] = "en-US", ["value"] = "Resource not found for the segment 'Customers'." } } }
                : new JObject { ["d"] = customer };
            byte[] content = Encoding.UTF8.GetBytes(body.ToString());
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + (status == 200 ? " OK" : " Not Found")
                + "\r\nContent-Type: application/json;charset=utf-8\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n");
            connection.Write(head, 0, head.Length);
            connection.Write(content, 0, content.Length);
        }

        private static JObject LoadCustomers()
        {
            using (var data = new StreamReader(typeof(NorthwindServer).Assembly.GetManifestResourceStream("Customers.json"), Encoding.UTF8))
                return JObject.Parse(data.ReadToEnd());
        }
    }
}
