// Stand-in for the game's HTTP servers (API, remote config, assets, promotion image): a small HTTP/1.1 server on 127.0.0.1; its accounts in the file named after the port on its command line, or in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class Refused : Exception
    {
        public int code;
        public Refused(int code, string reason) : base(reason) { this.code = code; }
    }

    public static class Server
    {
        static string dir = AppContext.BaseDirectory;
        static object gate = new object();
        static byte[] png;

        public static void Main(string[] args)
        {
            if (args.Length > 1) Api.Keep(args[1]);
            Console.WriteLine("listening 127.0.0.1:" + Start(args.Length > 0 ? int.Parse(args[0]) : 0));
            Console.Out.Flush();
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        // Listens on 127.0.0.1 in the background and returns the port.
        public static int Start(int port)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Task.Run(() =>
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    Task.Run(() => Serve(client));
                }
            });
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        static void Serve(TcpClient client)
        {
            using (client)
            {
                var s = client.GetStream();
                int code = 200;
                string reason = "OK", type = "application/json; charset=utf-8";
                byte[] body;
                try
                {
                    var head = new List<byte>();
                    while (head.Count < 4 || head[head.Count - 1] != 10 || head[head.Count - 3] != 10)
                    {
                        int b = s.ReadByte();
                        if (b < 0) return;
                        head.Add((byte)b);
                    }
                    var lines = Encoding.UTF8.GetString(head.ToArray()).Split("\r\n");
                    var h = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 1; i < lines.Length; i++)
                    {
                        int c = lines[i].IndexOf(':');
                        if (c > 0) h[lines[i].Substring(0, c).Trim()] = lines[i].Substring(c + 1).Trim();
                    }
                    var data = new byte[h.TryGetValue("Content-Length", out var n) ? int.Parse(n) : 0];
                    if (h.ContainsKey("Expect")) s.Write(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
                    for (int o = 0, k; o < data.Length; o += k)
                        if ((k = s.Read(data, o, data.Length - o)) <= 0) return;
                    var first = lines[0].Split(' ');
                    string target = first[1], path = target.Split('?')[0];
                    var query = new Dictionary<string, string>();
                    if (target.Contains('?')) Parse(target.Substring(target.IndexOf('?') + 1), query);
                    if (first[0] == "POST" && path == "/")
                    {
                        var form = Form(h.GetValueOrDefault("Content-Type") ?? "", data);
                        lock (gate)
                        {
                            body = Encoding.UTF8.GetBytes(Api.Run(form));
                            Api.Save();
                        }
                    }
                    else if (first[0] == "GET" && path == "/fire")
                        body = Encoding.UTF8.GetBytes(Fire(query));
                    else if (first[0] == "GET" && path.StartsWith("/index.php/assets/get/"))
                    {
                        type = "text/plain; charset=utf-8";
                        body = Encoding.UTF8.GetBytes(Asset(path.Substring(22).Split('/')));
                    }
                    else if (first[0] == "GET" && path == "/promotion.png")
                    {
                        type = "image/png";
                        lock (gate) body = png = png ?? Png(400, 300);
                    }
                    else throw new Refused(404, "Not Found");
                }
                catch (Exception e)
                {
                    var r = e as Refused;
                    code = r != null ? r.code : 500;
                    reason = r != null ? r.Message : "Server Error";
                    type = "text/plain; charset=utf-8";
                    body = Encoding.UTF8.GetBytes(e.Message);
                }
                s.Write(Encoding.UTF8.GetBytes("HTTP/1.1 " + code + " " + reason + "\r\nContent-Type: " + type + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n"));
                s.Write(body);
            }
        }

        static void Parse(string q, Dictionary<string, string> into)
        {
            foreach (var kv in q.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int i = kv.IndexOf('=');
                into[Unescape(i < 0 ? kv : kv.Substring(0, i))] = i < 0 ? "" : Unescape(kv.Substring(i + 1));
            }
        }

        static string Unescape(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }

        static Dictionary<string, string> Form(string type, byte[] data)
        {
            var f = new Dictionary<string, string>();
            string text = Encoding.UTF8.GetString(data);
            if (!type.StartsWith("multipart/form-data"))
            {
                Parse(text, f);
                return f;
            }
            string boundary = "--" + type.Substring(type.IndexOf("boundary=") + 9).Split(';')[0].Trim().Trim('"');
            foreach (var part in text.Split(boundary))
            {
                int i = part.IndexOf("name="), e = part.IndexOf("\r\n\r\n");
                if (i < 0 || e < 0 || i > e) continue;
                f[part.Substring(i + 5).Split(';', '\r')[0].Trim('"')] = part.Substring(e + 4, Math.Max(0, part.Length - e - 6));
            }
            return f;
        }

        static string Fire(Dictionary<string, string> q)
        {
            var c = JObject.Parse(File.ReadAllText(Path.Combine(dir, "config.json")));
            foreach (var p in c.Properties())
                if (p.Value is JObject v && v["English"] != null) p.Value = v[q.GetValueOrDefault("lang") ?? ""] ?? v["English"];
            if (c["ad"] is JObject) c["ad"] = c["ad"].ToString(Formatting.None);
            var now = DateTimeOffset.Now;
            c["servertime"] = (int)now.ToUnixTimeSeconds();
            c["serverdate"] = now.DateTime.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            return c.ToString(Formatting.None);
        }

        static string Asset(string[] p)
        {
            string id = Unescape(p[0]), file = Path.Combine(dir, "assets", id + ".txt");
            if (id.Length == 0 || id.IndexOfAny(new[] { '.', '\\' }) >= 0 || !File.Exists(file)) throw new Refused(404, "Unknown asset");
            string text = File.ReadAllText(file);
            string hash = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
            return p.Length > 1 && p[1] == hash ? "" : text;
        }

        static byte[] Png(int w, int h)
        {
            var raw = new byte[(w * 3 + 1) * h];
            for (int i = 0; i < raw.Length; i++) raw[i] = (byte)(i % (w * 3 + 1) == 0 ? 0 : 0xE0);
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw);
            var ihdr = new byte[13];
            BigEndian(ihdr, 0, w);
            BigEndian(ihdr, 4, h);
            ihdr[8] = 8;
            ihdr[9] = 2;
            var o = new MemoryStream();
            o.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(o, "IHDR", ihdr);
            Chunk(o, "IDAT", z.ToArray());
            Chunk(o, "IEND", new byte[0]);
            return o.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var b = new byte[data.Length + 12];
            BigEndian(b, 0, data.Length);
            Encoding.ASCII.GetBytes(type).CopyTo(b, 4);
            data.CopyTo(b, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < data.Length + 8; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ ((crc & 1) != 0 ? 0xEDB88320u : 0);
            }
            BigEndian(b, data.Length + 8, (int)~crc);
            s.Write(b);
        }

        static void BigEndian(byte[] b, int at, int v)
        {
            for (int i = 0; i < 4; i++) b[at + i] = (byte)(v >> (24 - 8 * i));
        }
    }
}
