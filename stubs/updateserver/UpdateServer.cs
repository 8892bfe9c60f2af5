// Stand-in for the PiPlayer update server (update query, installer download, crash-log upload) on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Net.Http.Headers;

namespace PiPlayer.UpdateServer
{
    // Serves from a folder holding one installer whose name carries its version (PiPlayer_1.2.0.exe):
    //   GET  .../update?version=V&...  the reply computed from the installer (update when its version is newer than V);
    //        a file reply.json in the folder is sent as is instead (empty: an empty body);
    //   GET  /download/NAME[?slow]     the installer (slow: 16 KB every 50 ms);
    //   POST .../uploadlog             multipart upload; the file part is kept in FOLDER/uploads.
    public sealed class UpdateServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly Thread thread;
        public int Port { get; }
        public string Folder { get; }
        public string UploadDir => Path.Combine(Folder, "uploads");
        // "METHOD path?query" of every request, in order.
        public List<string> Requests { get; } = new List<string>();

        public UpdateServer(int port, string folder)
        {
            Port = port;
            Folder = Path.GetFullPath(folder);
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            thread = new Thread(Loop) { IsBackground = true };
            thread.Start();
        }

        // The update URL the program is pointed at (PIPLAYER_UPDATE_URL).
        public static string UpdateUrl(int port) => "http://127.0.0.1:" + port + "/api/pilot_piplayer/update?";

        void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch (Exception) { return; }
                try { Serve(ctx); } catch (Exception e) { Console.Error.WriteLine("updateserver: " + e.Message); }
                try { ctx.Response.Close(); } catch (Exception) { }
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            lock (Requests) Requests.Add(req.HttpMethod + " " + req.Url.PathAndQuery);
            string path = req.Url.AbsolutePath;
            string installer = Installer();
            if (req.HttpMethod == "GET" && path.EndsWith("/update"))
            {
                string custom = Path.Combine(Folder, "reply.json");
                if (File.Exists(custom)) { Send(ctx, File.ReadAllBytes(custom), "application/json"); return; }
                string reply = "{\"status\":0,\"message\":\"ok\",\"data\":{\"update\":false}}";
                if (installer != null)
                {
                    string version = InstallerName.Match(Path.GetFileName(installer)).Groups[1].Value;
                    string name = Path.GetFileName(installer);
                    Version.TryParse(req.QueryString["version"], out Version asked);
                    reply = "{\"status\":0,\"message\":\"ok\",\"data\":{\"update\":" + (new Version(version) > asked ? "true" : "false")
                        + ",\"version\":\"" + version + "\",\"desc\":\"PiPlayer " + version + "\",\"size\":" + new FileInfo(installer).Length
                        + ",\"md5\":\"" + Md5(installer) + "\",\"url\":\"http://" + req.Url.Authority + "/download/" + Uri.EscapeDataString(name) + "\"}}";
                }
                Send(ctx, Encoding.UTF8.GetBytes(reply), "application/json");
            }
            else if (req.HttpMethod == "GET" && path.StartsWith("/download/") && installer != null && Path.GetFileName(installer) == Uri.UnescapeDataString(path.Substring(10)))
            {
                byte[] data = File.ReadAllBytes(installer);
                if (req.Url.Query != "?slow") { Send(ctx, data, "application/octet-stream"); return; }
                // ?slow sends 16 KB every 50 ms, for downloads that are still running when cancelled.
                ctx.Response.ContentLength64 = data.Length;
                for (int i = 0; i < data.Length; i += 16384)
                {
                    ctx.Response.OutputStream.Write(data, i, Math.Min(16384, data.Length - i));
                    Thread.Sleep(50);
                }
            }
            else if (req.HttpMethod == "POST" && path.EndsWith("/uploadlog"))
            {
                // Read here, so that the reader's awaits complete at once instead of waiting for a pool thread.
                var body = new MemoryStream();
                req.InputStream.CopyTo(body);
                body.Position = 0;
                (string file, byte[] data) = FilePart(body, req.ContentType);
                if (file == null) { Send(ctx, Encoding.UTF8.GetBytes("{\"status\":1,\"message\":\"no file\"}"), "application/json"); return; }
                Directory.CreateDirectory(UploadDir);
                string name = DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + "-" + Path.GetFileName(file);
                File.WriteAllBytes(Path.Combine(UploadDir, name), data);
                Send(ctx, Encoding.UTF8.GetBytes("{\"status\":0,\"message\":\"ok\"}"), "application/json");
            }
            else
            {
                ctx.Response.StatusCode = 404;
            }
        }

        // An installer's name carries its version (at least major.minor) before the extension.
        static readonly Regex InstallerName = new Regex(@"_(\d+(\.\d+)+)\.[^.]+$");

        // The one file of the folder named NAME_VERSION.EXT.
        string Installer()
        {
            foreach (string f in Directory.GetFiles(Folder))
                if (InstallerName.IsMatch(Path.GetFileName(f))) return f;
            return null;
        }

        static string Md5(string file)
        {
            using (var md5 = MD5.Create())
                return Convert.ToHexString(md5.ComputeHash(File.ReadAllBytes(file))).ToLowerInvariant();
        }

        static void Send(HttpListenerContext ctx, byte[] body, string type)
        {
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
        }

        // The first part of a multipart/form-data body that carries a filename.
        static (string, byte[]) FilePart(Stream body, string contentType)
        {
            var reader = new MultipartReader(HeaderUtilities.RemoveQuotes(MediaTypeHeaderValue.Parse(contentType).Boundary).Value, body);
            for (MultipartSection section; (section = reader.ReadNextSectionAsync().Result) != null;)
            {
                FileMultipartSection file = section.AsFileSection();
                if (file == null) continue;
                var data = new MemoryStream();
                file.FileStream.CopyTo(data);
                return (file.FileName, data.ToArray());
            }
            return (null, null);
        }

        public void Dispose()
        {
            listener.Close();
        }

        // dotnet run --project stubs/updateserver -- PORT FOLDER
        public static void Main(string[] args)
        {
            int port = 0;
            if (args.Length != 2 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: UpdateServer PORT FOLDER");
                Environment.Exit(2);
            }
            Directory.CreateDirectory(args[1]);
            using (new UpdateServer(port, args[1]))
            {
                Console.WriteLine("update server on " + UpdateUrl(port) + " serving " + Path.GetFullPath(args[1]));
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
