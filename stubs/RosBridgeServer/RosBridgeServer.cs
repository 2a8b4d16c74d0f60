// Stand-in for the robot's rosbridge server (server and device): a topic broker that speaks the
// rosbridge v2 JSON protocol on websocket-sharp. It prints each operation that it gets; each line
// typed on its console as "TOPIC JSON" is published to that topic's subscribers, as the robot would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.Json;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace RosBridgeServer
{
    public class RosBridgeServer : IDisposable
    {
        private readonly WebSocketServer _server;
        private readonly List<Client> _clients = new List<Client>();

        /// <summary>Raised with each line that the server prints.</summary>
        public event Action<string> Printed;

        public RosBridgeServer(int port)
        {
            _server = new WebSocketServer(IPAddress.Loopback, port, false);
            _server.AddWebSocketService<Client>("/", client => client.Server = this);
            _server.Start();
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 9090;
            using (var server = new RosBridgeServer(port))
            {
                server.Printed += Console.WriteLine;
                Console.WriteLine("rosbridge on ws://127.0.0.1:{0}; type TOPIC JSON to publish", port);
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    int i = line.IndexOf(' ');
                    try
                    {
                        JsonDocument.Parse(line.Substring(i + 1)).Dispose();
                        server.Publish(line.Substring(0, i), line.Substring(i + 1));
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("{0}: {1}", e.GetType().Name, e.Message);
                    }
                }
            }
        }

        private static string Normalize(string topic)
        {
            return topic.TrimStart('/');
        }

        /// <summary>Sends msg (JSON text) to every client subscribed to topic, under the topic name
        /// that each subscribed with.</summary>
        public void Publish(string topic, string msg)
        {
            this.Print("publish " + topic + " " + msg);
            lock (_clients)
            {
                foreach (var client in _clients)
                    foreach (var subscribed in client.Subscriptions.Values.Distinct().Where(t => Normalize(t) == Normalize(topic)))
                        client.Deliver("{\"op\":\"publish\",\"topic\":" + JsonSerializer.Serialize(subscribed) + ",\"msg\":" + msg + "}");
            }
        }

        private void Print(string line)
        {
            this.Printed?.Invoke(line);
        }

        public void Dispose()
        {
            _server.Stop();
        }

        private class Client : WebSocketBehavior
        {
            public RosBridgeServer Server;
            public readonly Dictionary<string, string> Advertisements = new Dictionary<string, string>();
            public readonly Dictionary<string, string> Subscriptions = new Dictionary<string, string>();

            public void Deliver(string json)
            {
                this.Send(json);
            }

            protected override void OnOpen()
            {
                lock (Server._clients)
                    Server._clients.Add(this);
                Server.Print("open");
            }

            protected override void OnClose(CloseEventArgs e)
            {
                lock (Server._clients)
                    Server._clients.Remove(this);
                Server.Print(string.Format("close, dropping {0} advertisement(s) and {1} subscription(s)",
                                           Advertisements.Count, Subscriptions.Count));
            }

            protected override void OnMessage(MessageEventArgs e)
            {
                using (var document = JsonDocument.Parse(e.Data))
                {
                    var root = document.RootElement;
                    string op = Text(root, "op"), id = Text(root, "id") ?? "", topic = Text(root, "topic");
                    lock (Server._clients)
                    {
                        switch (op)
                        {
                            case "advertise":
                                Advertisements[id] = topic;
                                break;
                            case "unadvertise":
                                Advertisements.Remove(id);
                                break;
                            case "subscribe":
                                Subscriptions[id] = topic;
                                break;
                            case "unsubscribe":
                                Subscriptions.Remove(id);
                                break;
                        }
                    }
                    if (op == "publish")
                        Server.Publish(topic, root.GetProperty("msg").GetRawText());
                    else
                        Server.Print((op + " " + topic + " " + Text(root, "type")).TrimEnd());
                }
            }

            private static string Text(JsonElement element, string name)
            {
                JsonElement value;
                return element.TryGetProperty(name, out value) ? value.GetString() : null;
            }
        }
    }
}
