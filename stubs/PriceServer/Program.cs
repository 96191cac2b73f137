// Replacement for the Firebase Realtime Database REST API (.json URLs) and the exchange-rate page.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace PriceServer
{
    public class Server : IDisposable
    {
        static readonly string dir = AppContext.BaseDirectory;
        readonly HttpListener listener = new HttpListener();
        JsonNode root;

        public Server(int port = 5080, string dataFile = null)
        {
            listener.Prefixes.Add($"http://localhost:{port}/");
            root = JsonNode.Parse(File.ReadAllText(dataFile ?? Path.Combine(dir, "prices.json")));
        }

        public void Start()
        {
            listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
        }

        public void Dispose() => listener.Close();

        void Loop()
        {
            while (true)
            {
                HttpListenerContext c;
                try { c = listener.GetContext(); } catch { return; }
                try { Handle(c.Request, c.Response); }
                catch { try { c.Response.StatusCode = 400; } catch { } }
                try { c.Response.Close(); } catch { }
            }
        }

        void Handle(HttpListenerRequest req, HttpListenerResponse res)
        {
            // Only GET and PUT on paths ending in .json are served; POST, PATCH and DELETE, which
            // the Firebase REST API accepts, get a 404 here, and the query string is never read,
            // so parameters Firebase honours, such as shallow or orderBy, have no effect.
            string path = req.Url.AbsolutePath, body = "null", type = "application/json; charset=utf-8";
            if (path.TrimEnd('/') == "/currency" && req.HttpMethod == "GET")
            {
                body = File.ReadAllText(Path.Combine(dir, "currency.html"));
                type = "text/html; charset=utf-8";
            }
            else if (path.EndsWith(".json") && (req.HttpMethod == "GET" || req.HttpMethod == "PUT"))
            {
                var keys = path[..^5].Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
                JsonNode node;
                if (req.HttpMethod == "GET")
                    node = keys.Aggregate(root, Get);
                else
                {
                    node = JsonNode.Parse(new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd());
                    Put(keys, node);
                }
                body = node?.ToJsonString() ?? "null";
            }
            else res.StatusCode = 404;
            var bytes = Encoding.UTF8.GetBytes(body);
            res.ContentType = type;
            res.ContentLength64 = bytes.Length;
            res.OutputStream.Write(bytes);
        }

        static JsonNode Get(JsonNode node, string key) =>
            node is JsonArray a ? (int.TryParse(key, out var i) && i >= 0 && i < a.Count ? a[i] : null) : (node as JsonObject)?[key];

        void Put(string[] keys, JsonNode value)
        {
            if (keys.Length == 0) { root = value; return; }
            if (root is not JsonArray && root is not JsonObject) root = new JsonObject();
            var parent = root;
            foreach (var k in keys[..^1])
            {
                var child = Get(parent, k);
                if (child is not JsonArray && child is not JsonObject) Set(parent, k, child = new JsonObject());
                parent = child;
            }
            Set(parent, keys[^1], value);
        }

        static void Set(JsonNode parent, string key, JsonNode value)
        {
            if (parent is JsonArray a && int.TryParse(key, out var i) && i >= 0 && i <= a.Count)
            {
                if (i == a.Count) a.Add(value); else a[i] = value;
            }
            else if (value == null) ((JsonObject)parent).Remove(key);
            else ((JsonObject)parent)[key] = value;
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            using var server = new Server(port);
            server.Start();
            Console.WriteLine($"PriceServer listening on http://localhost:{port}/");
            var done = new ManualResetEventSlim();
            Action<PosixSignalContext> stop = c => { c.Cancel = true; done.Set(); };
            using var term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, stop);
            using var interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, stop);
            done.Wait();
        }
    }
}
