// Stand-in for the Unity engine: the console host, the engine's input and a text screen in place of the renderer.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class ConsoleHost
    {
        static BlockingCollection<string> s_Lines;
        static TextWriter s_Out = Console.Out;
        // Raised by the `drop` command: the OS file drop that the window hook reports.
        public static event Action<string, int, int> FileDropped;
        static ConsoleHost() { Engine.OnReset(() => { FileDropped = null; }); }

        public static TextWriter Out { get { return s_Out; } }

        // Runs the player loop, one command a line between frames, until quit or the end of the input.
        public static void Run(TextReader input, TextWriter output)
        {
            s_Out = TextWriter.Synchronized(output);
            Debug.Out = s_Out;
            Application.s_QuitRequested = false;
            var lines = new BlockingCollection<string>();
            s_Lines = lines;
            var reader = new Thread(() =>
            {
                try { string l; while ((l = input.ReadLine()) != null) lines.Add(l); }
                catch (Exception) { }
                lines.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();
            Engine.RunFrame();
            while (!Application.s_QuitRequested)
            {
                var started = DateTime.UtcNow;
                if (lines.TryTake(out string line)) Execute(line);
                else if (lines.IsCompleted) break;
                if (Application.s_QuitRequested) break;
                Frame(started);
            }
            Engine.Quit();
            // Requests sent at quit (the crash-log upload) get frames for up to five seconds to finish and call back.
            var until = DateTime.UtcNow.AddSeconds(5);
            bool pending = false;
            while (Networking.UnityWebRequest.Pending > 0 && DateTime.UtcNow < until) { Frame(DateTime.UtcNow); pending = true; }
            if (pending) Frame(DateTime.UtcNow);
            Application.RaiseQuitting();
            s_Out.Flush();
            s_Lines = null;
        }

        static void Frame(DateTime started)
        {
            Engine.RunFrame();
            int ms = 16 - (int)(DateTime.UtcNow - started).TotalMilliseconds;
            if (ms > 0) Thread.Sleep(ms);
        }

        // The next input line, for a stand-in that asks the user (the file dialog); null at the end of the input.
        public static string ReadLine()
        {
            if (s_Lines == null) return Console.In.ReadLine();
            try { return s_Lines.Take(); } catch (InvalidOperationException) { return null; }
        }

        public static GameObject FindPath(string path)
        {
            string[] parts = path.Trim('/').Split('/');
            foreach (GameObject root in Engine.Roots().OrderBy(r => r.activeSelf ? 0 : 1))
            {
                if (root.name != parts[0]) continue;
                Transform t = parts.Length == 1 ? root.transform : root.transform.Find(string.Join("/", parts.Skip(1)));
                if (t != null) return t.gameObject;
            }
            return null;
        }

        public static void Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return;
            int sp = line.IndexOf(' ');
            string cmd = sp < 0 ? line : line.Substring(0, sp), arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            try
            {
                switch (cmd)
                {
                    case "click": Click(arg); break;
                    case "set": Set(arg); break;
                    case "key": Input.HostKeys(arg.Split('+').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k.Trim(), true))); break;
                    case "mouse":
                        {
                            string[] a = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                            Input.HostMouse(F(a[0]), F(a[1]));
                            if (a.Length > 2) Input.HostButton(0, a[2] == "down");
                            break;
                        }
                    case "wheel": Input.HostWheel(F(arg)); break;
                    case "drop": Drop(arg); break;
                    case "wait":
                        {
                            var end = DateTime.UtcNow.AddSeconds(F(arg));
                            while (DateTime.UtcNow < end && !Application.s_QuitRequested) Frame(DateTime.UtcNow);
                            break;
                        }
                    case "screen": s_Out.Write(Screenshot()); break;
                    case "quit": Application.Quit(); break;
                    default: s_Out.WriteLine("unknown command: " + cmd); break;
                }
            }
            catch (Exception ex) when (!(ex is OutOfMemoryException))
            {
                s_Out.WriteLine("error: " + ex.Message);
            }
        }
        static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        static GameObject Need(string path)
        {
            GameObject go = FindPath(path);
            if (go == null) throw new ArgumentException("no object " + path);
            return go;
        }

        static void Click(string path)
        {
            GameObject go = Need(path);
            if (!go.activeInHierarchy) throw new ArgumentException(path + " is not active");
            var rt = (RectTransform)go.transform;
            Vector2 pos = rt.ScreenRect().center;
            var data = new EventSystems.PointerEventData(EventSystems.EventSystem.current) { position = pos, pressPosition = pos, clickCount = 1, eligibleForClick = true, clickTime = Time.unscaledTime };
            data.pointerPress = go;
            data.rawPointerPress = go;
            // Down, up and click go straight to the named object, whatever lies over it, and no
            // enter, select or drag events are sent. Unity's input module raycasts for the topmost
            // target and, from it, walks up to the first parent that handles each event.
            EventSystems.ExecuteEvents.Execute(go, data, EventSystems.ExecuteEvents.pointerDownHandler);
            EventSystems.ExecuteEvents.Execute(go, data, EventSystems.ExecuteEvents.pointerUpHandler);
            if (!EventSystems.ExecuteEvents.Execute(go, data, EventSystems.ExecuteEvents.pointerClickHandler))
                throw new ArgumentException(path + " takes no click");
        }

        static void Set(string arg)
        {
            int sp = arg.IndexOf(' ');
            string path = sp < 0 ? arg : arg.Substring(0, sp), value = sp < 0 ? "" : arg.Substring(sp + 1);
            GameObject go = Need(path);
            InputField input = go.GetComponent<InputField>();
            Slider slider = go.GetComponent<Slider>();
            Toggle toggle = go.GetComponent<Toggle>();
            if (input != null) input.HostEdit(value);
            else if (slider != null) slider.value = F(value);
            else if (toggle != null) toggle.isOn = value == "true" || value == "1" || value == "on";
            else throw new ArgumentException(path + " has no input field, slider or toggle");
        }

        static void Drop(string arg)
        {
            string file = arg;
            int x = Screen.width / 2, y = Screen.height / 2;
            string[] a = arg.Split(' ');
            if (a.Length >= 3 && int.TryParse(a[a.Length - 2], out int px) && int.TryParse(a[a.Length - 1], out int py))
            {
                file = string.Join(" ", a.Take(a.Length - 2));
                x = px; y = py;
            }
            Input.HostMouse(x, y);
            FileDropped?.Invoke(file, x, y);
        }

        // Every active object with its widget state, then the stand-ins' extra lines.
        public static string Screenshot()
        {
            var sb = new StringBuilder();
            void Walk(Transform t, string path)
            {
                GameObject go = t.gameObject;
                if (!go.activeInHierarchy) return;
                string p = path.Length == 0 ? go.name : path + "/" + go.name;
                var state = new List<string>();
                foreach (Component c in go.GetComponents<Component>())
                {
                    if (c is Behaviour b && !b.enabled) continue;
                    switch (c)
                    {
                        case InputField i: state.Add("input \"" + i.text + "\""); break;
                        case Text tx: state.Add("text \"" + tx.text.Replace("\n", "\\n") + "\""); break;
                        case Toggle tg: state.Add("toggle " + (tg.isOn ? "on" : "off")); break;
                        case Slider sl: state.Add("slider " + sl.value.ToString(CultureInfo.InvariantCulture)); break;
                        case Button btn: state.Add(btn.interactable ? "button" : "button disabled"); break;
                        case Image im: state.Add("image " + (im.sprite != null ? im.sprite.name : "none") + (im.type == Image.Type.Filled ? " fill " + im.fillAmount.ToString("0.##", CultureInfo.InvariantCulture) : "")); break;
                        case RawImage ri: state.Add("rawimage " + (ri.texture != null ? ri.texture.width + "x" + ri.texture.height : "none")); break;
                    }
                }
                sb.Append(p);
                if (state.Count > 0) sb.Append("  [" + string.Join("] [", state) + "]");
                sb.Append('\n');
                foreach (Transform c in t.m_Children.ToArray()) Walk(c, p);
            }
            foreach (GameObject r in Engine.Roots()) Walk(r.transform, "");
            // The pano views (components with a _CurrentMode): their mode and the picture on their meshes.
            foreach (GameObject r in Engine.Roots())
                foreach (MonoBehaviour view in r.GetComponentsInChildren<MonoBehaviour>())
                {
                    var mode = view.GetType().GetField("_CurrentMode");
                    if (mode == null) continue;
                    Texture tex = view.GetComponentsInChildren<Renderer>(true).Select(m => m.sharedMaterial?.mainTexture).FirstOrDefault(t => t != null);
                    sb.Append("pano " + view.name + " mode " + mode.GetValue(view) + " texture " + (tex != null ? tex.width + "x" + tex.height : "none") + "\n");
                }
            sb.Append("window " + Screen.width + "x" + Screen.height + (Screen.fullScreen ? " fullscreen" : "") + "\n");
            return sb.ToString();
        }
    }
}
