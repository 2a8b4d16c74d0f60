// Working replacement for the ROS# client (not served by any registry): the rosbridge v2 JSON
// protocol over the framework's ClientWebSocket, serialized with System.Text.Json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text.Json;
using System.Threading;

namespace RosSharp.RosBridgeClient
{
    public delegate void SubscriptionHandler<T>(T message) where T : Message;

    public class RosSocket
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };
        private readonly Protocols.WebSocketNetProtocol _protocol;
        private readonly Dictionary<string, string> _publishers = new Dictionary<string, string>();
        private readonly Dictionary<string, KeyValuePair<string, Action<JsonElement>>> _subscribers =
            new Dictionary<string, KeyValuePair<string, Action<JsonElement>>>();
        private int _count;

        /// <summary>Connects at once, and throws when the server can't be reached.</summary>
        public RosSocket(Protocols.WebSocketNetProtocol protocol)
        {
            _protocol = protocol;
            _protocol.OnReceive += this.Receive;
            _protocol.Connect();
        }

        private static string TypeName<T>()
        {
            return (string)typeof(T).GetField("RosMessageName").GetValue(null);
        }

        private void Send(object operation)
        {
            _protocol.Send(JsonSerializer.SerializeToUtf8Bytes(operation, Options));
        }

        public string Advertise<T>(string topic) where T : Message
        {
            string id = "advertise:" + topic + ":" + Interlocked.Increment(ref _count);
            lock (_publishers)
                _publishers[id] = topic;
            this.Send(new { op = "advertise", id, topic, type = TypeName<T>() });
            return id;
        }

        public void Publish(string id, Message message)
        {
            string topic;
            lock (_publishers)
                topic = _publishers[id];
            this.Send(new { op = "publish", id, topic, msg = (object)message });
        }

        public void Unadvertise(string id)
        {
            string topic;
            lock (_publishers)
            {
                topic = _publishers[id];
                _publishers.Remove(id);
            }
            this.Send(new { op = "unadvertise", id, topic });
        }

        /// <summary>The handler runs on the socket's receive thread with the message deserialized.</summary>
        public string Subscribe<T>(string topic, SubscriptionHandler<T> handler) where T : Message
        {
            string id = "subscribe:" + topic + ":" + Interlocked.Increment(ref _count);
            Action<JsonElement> receive = msg => handler(JsonSerializer.Deserialize<T>(msg.GetRawText(), Options));
            lock (_subscribers)
                _subscribers[id] = new KeyValuePair<string, Action<JsonElement>>(topic, receive);
            this.Send(new { op = "subscribe", id, topic, type = TypeName<T>() });
            return id;
        }

        public void Unsubscribe(string id)
        {
            string topic;
            lock (_subscribers)
            {
                topic = _subscribers[id].Key;
                _subscribers.Remove(id);
            }
            this.Send(new { op = "unsubscribe", id, topic });
        }

        public void Close()
        {
            _protocol.Close();
        }

        private void Receive(byte[] data)
        {
            using (var document = JsonDocument.Parse(data))
            {
                JsonElement root = document.RootElement, op, topic, msg;
                if (!root.TryGetProperty("op", out op) || op.GetString() != "publish" ||
                    !root.TryGetProperty("topic", out topic) || !root.TryGetProperty("msg", out msg))
                    return;

                var handlers = new List<Action<JsonElement>>();
                lock (_subscribers)
                {
                    foreach (var subscriber in _subscribers.Values)
                        if (subscriber.Key == topic.GetString())
                            handlers.Add(subscriber.Value);
                }
                foreach (var handler in handlers)
                    handler(msg);
            }
        }
    }
}

namespace RosSharp.RosBridgeClient.Protocols
{
    public class WebSocketNetProtocol
    {
        private readonly ClientWebSocket _socket = new ClientWebSocket();
        private readonly Uri _uri;
        private Thread _receiver;

        public event Action<byte[]> OnReceive;

        public WebSocketNetProtocol(string url)
        {
            _uri = new Uri(url);
        }

        public void Connect()
        {
            _socket.ConnectAsync(_uri, CancellationToken.None).GetAwaiter().GetResult();
            _receiver = new Thread(this.ReceiveLoop) { IsBackground = true };
            _receiver.Start();
        }

        public void Send(byte[] data)
        {
            lock (_socket)
                _socket.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Text, true, CancellationToken.None).GetAwaiter().GetResult();
        }

        public void Close()
        {
            try
            {
                lock (_socket)
                    _socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).Wait(5000);
                _receiver.Join(5000);
            }
            finally
            {
                _socket.Dispose();
            }
        }

        /// <summary>A message may span several frames: they are joined before it is handed on.</summary>
        private void ReceiveLoop()
        {
            var buffer = new byte[8192];
            var message = new MemoryStream();
            try
            {
                while (_socket.State == WebSocketState.Open)
                {
                    var result = _socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).GetAwaiter().GetResult();
                    if (result.MessageType == WebSocketMessageType.Close)
                        break;
                    message.Write(buffer, 0, result.Count);
                    if (result.EndOfMessage)
                    {
                        var data = message.ToArray();
                        message.SetLength(0);
                        try { this.OnReceive?.Invoke(data); }
                        catch (Exception e) { Console.Error.WriteLine(e); }
                    }
                }
            }
            catch (WebSocketException) { }
            catch (ObjectDisposedException) { }
        }
    }
}
