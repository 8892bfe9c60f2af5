// Stand-in for the 360 camera's OSC-style HTTP API (commands, status, info, state, file and thumbnail downloads) on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace PiPlayer.Camera
{
    // Answers from its own state: the session, the settings the app sets, and the files in its folder.
    //   POST /osc/commands/execute  form fields name ("camera.X") and parameters (the command object's
    //                               JSON, its arguments under "parameters"); header "version"
    //   POST /osc/commands/status   form field id: the reply of that command
    //   GET  /osc/info, /osc/state
    //   GET  /DCIM/NAME             a file of the folder
    //   GET  /DCIM/thumb/NAME.bmp   a 24-bit BMP thumbnail of the file NAME.*
    // Every command but startSession needs a session (else _sessionNull); a session unused for its
    // timeout ends (_sessionTimeout). Commands it does not know get unknownCommand.
    public sealed class CameraServer : IDisposable
    {
        public sealed class Command
        {
            public string Name, Version, Parameters;
        }

        readonly HttpListener listener = new HttpListener();
        readonly Thread thread;
        readonly Dictionary<string, string> replies = new Dictionary<string, string>();
        int ids, sessions;
        DateTime lastUse;

        public int Port { get; }
        public string Folder { get; }
        // Every command received, in order.
        public List<Command> Commands { get; } = new List<Command>();
        // An error code to answer to a command name (e.g. "camera.startSession" -> "_cameraBusy").
        public Dictionary<string, string> Errors { get; } = new Dictionary<string, string>();
        public Dictionary<string, object> Settings { get; } = new Dictionary<string, object>
        {
            ["resolutionphoto"] = "8K", ["resolutionvideo"] = "4K", ["resolutionvideo_feye"] = "4K",
            ["delayphoto"] = 0, ["delayvideo"] = 0, ["delayvideo_feye"] = 0, ["delayvideo_street_view"] = 0,
        };
        public string SessionId { get; set; }
        // Seconds a session lives unused; null: what startSession asks for.
        public double? SessionTimeout { get; set; }
        double timeout;
        public bool Previewing { get; private set; }
        public string FirmwareVersion { get; set; } = "4.3.1";
        public string Channel { get; set; } = "base";
        public string DeviceName { get; set; } = "Pi Camera";

        public CameraServer(int port, string folder)
        {
            Port = port;
            Folder = Path.GetFullPath(folder);
            Directory.CreateDirectory(Folder);
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            thread = new Thread(Loop) { IsBackground = true };
            thread.Start();
        }

        void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch (Exception) { return; }
                try { lock (this) Serve(ctx); } catch (Exception e) { Console.Error.WriteLine("camera: " + e.Message); }
                try { ctx.Response.Close(); } catch (Exception) { }
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            string path = Uri.UnescapeDataString(req.Url.AbsolutePath);
            if (req.HttpMethod == "POST" && path == "/osc/commands/execute")
            {
                Dictionary<string, string> form = Form(req);
                var cmd = new Command { Name = form.GetValueOrDefault("name", ""), Version = req.Headers["version"], Parameters = form.GetValueOrDefault("parameters", "") };
                Commands.Add(cmd);
                string id = (++ids).ToString();
                string reply = Execute(cmd, id);
                replies[id] = reply;
                Send(ctx, Encoding.UTF8.GetBytes(reply), "application/json");
            }
            else if (req.HttpMethod == "POST" && path == "/osc/commands/status")
            {
                string id = Form(req).GetValueOrDefault("id", "");
                Send(ctx, Encoding.UTF8.GetBytes(replies.TryGetValue(id, out string r) ? r : Error("camera.status", id, "invalidParameterValue")), "application/json");
            }
            else if (req.HttpMethod == "GET" && path == "/osc/info")
            {
                // The serial number, uptime and GPS flag are fixed in this stub, whereas a real
                // OSC camera reports its own serial number and the seconds since it was powered
                // on.
                var info = new JsonObject
                {
                    ["manufacturer"] = "PiPlayer camera stand-in", ["model"] = DeviceName, ["serialNumber"] = "0000", ["firmwareVersion"] = FirmwareVersion,
                    ["supportUrl"] = "", ["gps"] = false, ["gyro"] = true, ["uptime"] = 0, ["api"] = new JsonArray("/osc/info", "/osc/state", "/osc/commands/execute", "/osc/commands/status"),
                    ["endpoints"] = new JsonObject { ["httpPort"] = Port, ["httpUpdatesPort"] = Port }, ["apiLevel"] = new JsonArray(2),
                };
                Send(ctx, Encoding.UTF8.GetBytes(info.ToJsonString()), "application/json");
            }
            else if (req.HttpMethod == "GET" && path == "/osc/state")
            {
                // In this stub, batteryLevel is always 1.0 and the fingerprint only counts
                // executed commands, whereas a real OSC camera reports its charge as a fraction
                // from 0 to 1 and changes the fingerprint whenever its state changes.
                var state = new JsonObject { ["fingerprint"] = "FP_" + ids, ["state"] = new JsonObject { ["sessionId"] = SessionId ?? "", ["batteryLevel"] = 1.0, ["storageUri"] = "/DCIM/" } };
                Send(ctx, Encoding.UTF8.GetBytes(state.ToJsonString()), "application/json");
            }
            else if (req.HttpMethod == "GET" && path.StartsWith("/DCIM/thumb/") && Source(Path.GetFileNameWithoutExtension(path)) is string src)
            {
                Send(ctx, Bmp(src), "image/bmp");
            }
            else if (req.HttpMethod == "GET" && path.StartsWith("/DCIM/") && File.Exists(Path.Combine(Folder, Path.GetFileName(path))))
            {
                Send(ctx, File.ReadAllBytes(Path.Combine(Folder, Path.GetFileName(path))), "application/octet-stream");
            }
            else
            {
                ctx.Response.StatusCode = 404;
            }
        }

        string Execute(Command cmd, string id)
        {
            if (Errors.TryGetValue(cmd.Name, out string code))
                return Error(cmd.Name, id, code);
            JsonNode p = null;
            try { p = JsonNode.Parse(cmd.Parameters)?["parameters"]; } catch (JsonException) { }
            if (cmd.Name == "camera.startSession")
            {
                SessionId = "SID_" + (++sessions).ToString("D4");
                timeout = SessionTimeout ?? (double?)p?["timeout"] ?? 1800;
                lastUse = DateTime.Now;
                return Done(cmd.Name, id, new JsonObject
                {
                    ["sessionId"] = SessionId, ["timeout"] = timeout, ["mode"] = "", ["status"] = true,
                    ["channel"] = Channel, ["firmwareVersion"] = FirmwareVersion, ["exposureType"] = 0,
                });
            }
            if (SessionId == null)
                return Error(cmd.Name, id, "_sessionNull");
            if ((DateTime.Now - lastUse).TotalSeconds > timeout)
            {
                SessionId = null;
                return Error(cmd.Name, id, "_sessionTimeout");
            }
            lastUse = DateTime.Now;
            var session = new JsonObject { ["sessionId"] = SessionId, ["timeout"] = timeout };
            switch (cmd.Name)
            {
                case "camera.closeSession":
                    SessionId = null;
                    return Done(cmd.Name, id, new JsonObject());
                case "camera._getHeart":
                    return Done(cmd.Name, id, new JsonObject
                    {
                        ["fishopen"] = false, ["battery"] = "100", ["videoTime"] = "0", ["pushStream"] = Previewing,
                        ["tick"] = ids, ["latitude"] = 0.0, ["longitude"] = 0.0,
                    });
                case "camera._setResolution":
                    Settings["resolution" + (string)p?["type"]] = (string)p?["resolution"];
                    return Done(cmd.Name, id, session);
                case "camera._setDelay":
                    Settings["delay" + (string)p?["type"]] = (int?)p?["delay"] ?? 0;
                    return Done(cmd.Name, id, session);
                case "camera._getResolution":
                case "camera._getDelay":
                    string prefix = cmd.Name == "camera._getDelay" ? "delay" : "resolution";
                    var values = new JsonObject();
                    foreach (var kv in Settings.Where(kv => kv.Key.StartsWith(prefix)))
                        values[kv.Key] = JsonValue.Create(kv.Value);
                    return Done(cmd.Name, id, values);
                case "camera._startPreview":
                case "camera._stopPreview":
                    Previewing = cmd.Name == "camera._startPreview";
                    return Done(cmd.Name, id, session);
                case "camera.listFiles":
                    var entries = new JsonArray();
                    foreach (string f in Files())
                    {
                        string name = Path.GetFileName(f);
                        (int w, int h) = JpegSize(f);
                        entries.Add(new JsonObject
                        {
                            ["name"] = name, ["fileUrl"] = "/DCIM/" + name, ["size"] = new FileInfo(f).Length, ["width"] = w, ["height"] = h,
                            ["thumbnail"] = "/DCIM/thumb/" + Path.GetFileNameWithoutExtension(name) + ".bmp", ["isProcessed"] = true, ["previewUrl"] = "",
                            ["codec"] = "", ["fps"] = "", ["duration"] = "", ["visibleOnMobile"] = true, ["stitch"] = true, ["lat"] = 0.0, ["lng"] = 0.0,
                        });
                    }
                    // This stub ignores every listFiles argument and lists all files of the folder
                    // in one reply with an empty continuationToken, whereas under OSC the client
                    // asks for a number of entries and the camera pages through the rest.
                    return Done(cmd.Name, id, new JsonObject { ["entries"] = entries, ["totalEntries"] = entries.Count, ["continuationToken"] = "" });
                case "camera.delete":
                    var deleted = new JsonArray();
                    foreach (JsonNode url in p?["fileUrls"]?.AsArray() ?? new JsonArray())
                    {
                        string f = Path.Combine(Folder, Path.GetFileName((string)url));
                        if (File.Exists(f))
                        {
                            File.Delete(f);
                            deleted.Add((string)url);
                        }
                    }
                    return Done(cmd.Name, id, new JsonObject { ["fileUrls"] = deleted });
                default:
                    return Error(cmd.Name, id, "unknownCommand");
            }
        }

        IEnumerable<string> Files()
        {
            return Directory.GetFiles(Folder).OrderBy(f => f, StringComparer.Ordinal);
        }

        string Source(string stem)
        {
            return Files().FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == stem);
        }

        static string Done(string name, string id, JsonObject results)
        {
            // Every command finishes at once with state done and completion 1.0, so
            // /osc/commands/status only replays a stored reply; under OSC a long command such as a
            // capture can answer inProgress, and the client polls status with its id until it
            // ends.
            return new JsonObject { ["name"] = name, ["state"] = "done", ["id"] = id, ["results"] = results, ["progress"] = new JsonObject { ["completion"] = 1.0 } }.ToJsonString();
        }

        static string Error(string name, string id, string code)
        {
            return new JsonObject { ["name"] = name, ["state"] = "error", ["id"] = id, ["errors"] = new JsonObject { ["code"] = code, ["message"] = code } }.ToJsonString();
        }

        // The width and height of a baseline or progressive JPEG's frame header; 0 for other files.
        static (int, int) JpegSize(string file)
        {
            byte[] b = File.ReadAllBytes(file);
            if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8) return (0, 0);
            for (int i = 2; i + 8 < b.Length;)
            {
                if (b[i] != 0xFF) return (0, 0);
                byte m = b[i + 1];
                if (m == 0xC0 || m == 0xC2) return ((b[i + 7] << 8) | b[i + 8], (b[i + 5] << 8) | b[i + 6]);
                i += 2 + ((b[i + 2] << 8) | b[i + 3]);
            }
            return (0, 0);
        }

        // An 8x8 24-bit BMP whose colour comes from the file's name.
        static byte[] Bmp(string file)
        {
            // The thumbnail is one solid colour taken from a hash of the file name, with blue,
            // green and red from the hash's low three bytes, not a reduced picture of the file as
            // a real camera returns.
            int hash = Path.GetFileName(file).Aggregate(17, (a, c) => a * 31 + c);
            var w = new BinaryWriter(new MemoryStream());
            w.Write((byte)'B'); w.Write((byte)'M'); w.Write(54 + 8 * 8 * 3); w.Write(0); w.Write(54);
            w.Write(40); w.Write(8); w.Write(8); w.Write((short)1); w.Write((short)24); w.Write(0); w.Write(8 * 8 * 3); w.Write(2835); w.Write(2835); w.Write(0); w.Write(0);
            for (int i = 0; i < 64; i++) { w.Write((byte)hash); w.Write((byte)(hash >> 8)); w.Write((byte)(hash >> 16)); }
            return ((MemoryStream)w.BaseStream).ToArray();
        }

        static Dictionary<string, string> Form(HttpListenerRequest req)
        {
            string body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
            var form = new Dictionary<string, string>();
            foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq), value = eq < 0 ? "" : pair.Substring(eq + 1);
                form[WebUtility.UrlDecode(key)] = WebUtility.UrlDecode(value);
            }
            return form;
        }

        static void Send(HttpListenerContext ctx, byte[] body, string type)
        {
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
        }

        public void Dispose()
        {
            listener.Close();
        }

        // dotnet run --project stubs/camera -- [PORT [FOLDER]]
        public static void Main(string[] args)
        {
            int port = 8080;
            if (args.Length > 2 || (args.Length > 0 && !int.TryParse(args[0], out port)))
            {
                Console.Error.WriteLine("usage: Camera [PORT [FOLDER]]");
                Environment.Exit(2);
            }
            string folder = args.Length > 1 ? args[1] : "camera-files";
            using (new CameraServer(port, folder))
            {
                Console.WriteLine("camera on http://127.0.0.1:" + port + " serving " + Path.GetFullPath(folder));
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
