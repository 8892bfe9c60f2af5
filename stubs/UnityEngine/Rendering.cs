// Stand-in for the Unity engine: textures, materials, meshes, renderers, cameras, audio and GL. Nothing is drawn;
// textures keep their pixels so that the program's output can be checked.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's rendering and audio types. Texture2D holds its pixels in a byte array, or
    /// reads native memory for external textures, and converts them to and from Color32 by format.
    /// Most of the other types only store what they are given or do nothing.
    /// </summary>
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, BGRA32 = 14, R8 = 63 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }

    public class Texture : Object
    {
        internal int m_Width, m_Height;
        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; }
        public int mipmapCount { get; protected set; } = 1;
        /// <summary>
        /// Always IntPtr.Zero here, unlike Unity, which returns the native GPU handle.
        /// </summary>
        public IntPtr GetNativeTexturePtr() { return IntPtr.Zero; }
    }

    public class Texture2D : Texture
    {
        TextureFormat m_Format;
        byte[] m_Data;
        IntPtr m_External;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            m_Width = width; m_Height = height; m_Format = textureFormat;
            m_Data = new byte[Math.Max(0, width * height * Bpp(textureFormat))];
            mipmapCount = mipChain ? 1 + (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(width, height)), 2)) : 1;
        }
        internal Texture2D() : this(2, 2) { }
        public TextureFormat format { get { return m_Format; } }
        public static Texture2D blackTexture { get { var t = new Texture2D(4, 4) { name = "blackTexture" }; for (int i = 3; i < t.m_Data.Length; i += 4) t.m_Data[i] = 255; return t; } }
        public static Texture2D whiteTexture { get { var t = new Texture2D(4, 4) { name = "whiteTexture" }; Array.Fill(t.m_Data, (byte)255); return t; } }

        static int Bpp(TextureFormat f)
        {
            switch (f)
            {
                case TextureFormat.Alpha8: case TextureFormat.R8: return 1;
                case TextureFormat.RGB24: return 3;
                case TextureFormat.R16: case TextureFormat.RGB565: case TextureFormat.ARGB4444: return 2;
                default: return 4;
            }
        }

        // Decodes a JPEG or PNG into this texture (RGBA32 here), resizing it.
        public bool LoadImage(byte[] data) { return LoadImage(data, false); }
        /// <summary>
        /// markNonReadable is ignored, so the pixels stay readable, unlike Unity. A failed decode
        /// leaves an all-zero 8 by 8 texture, where Unity loads its small question-mark image.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            try
            {
                StbImageSharp.ImageResult img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                m_Width = img.Width; m_Height = img.Height; m_Format = TextureFormat.RGBA32; m_External = IntPtr.Zero;
                // Unity's rows run bottom-up.
                m_Data = new byte[img.Data.Length];
                int row = m_Width * 4;
                for (int y = 0; y < m_Height; y++) Buffer.BlockCopy(img.Data, y * row, m_Data, (m_Height - 1 - y) * row, row);
                return true;
            }
            catch (Exception)
            {
                m_Width = 8; m_Height = 8; m_Format = TextureFormat.RGBA32; m_Data = new byte[8 * 8 * 4];
                return false;
            }
        }
        public void LoadRawTextureData(byte[] data)
        {
            if (data.Length < m_Width * m_Height * Bpp(m_Format)) throw new UnityException("LoadRawTextureData: not enough data provided (will result in overread).");
            m_External = IntPtr.Zero;
            m_Data = (byte[])data.Clone();
        }
        /// <summary>
        /// No length check here, unlike Unity, which throws when size is too small for the texture.
        /// </summary>
        public void LoadRawTextureData(IntPtr data, int size)
        {
            m_External = IntPtr.Zero;
            m_Data = new byte[size];
            Marshal.Copy(data, m_Data, 0, size);
        }
        public byte[] GetRawTextureData()
        {
            if (m_External != IntPtr.Zero)
            {
                var copy = new byte[m_Width * m_Height * Bpp(m_Format)];
                Marshal.Copy(m_External, copy, 0, copy.Length);
                return copy;
            }
            return (byte[])m_Data.Clone();
        }
        public Color32[] GetPixels32() { return GetPixels32(0); }
        /// <summary>
        /// miplevel is ignored, so the full-size level is always read.
        /// </summary>
        public Color32[] GetPixels32(int miplevel)
        {
            byte[] d = GetRawTextureData();
            int bpp = Bpp(m_Format), n = m_Width * m_Height;
            var px = new Color32[n];
            for (int i = 0; i < n && (i + 1) * bpp <= d.Length; i++)
            {
                int o = i * bpp;
                switch (m_Format)
                {
                    case TextureFormat.Alpha8: px[i] = new Color32(255, 255, 255, d[o]); break;
                    case TextureFormat.R8: px[i] = new Color32(d[o], 0, 0, 255); break;
                    case TextureFormat.RGB24: px[i] = new Color32(d[o], d[o + 1], d[o + 2], 255); break;
                    case TextureFormat.ARGB32: px[i] = new Color32(d[o + 1], d[o + 2], d[o + 3], d[o]); break;
                    case TextureFormat.BGRA32: px[i] = new Color32(d[o + 2], d[o + 1], d[o], d[o + 3]); break;
                    default: px[i] = bpp == 4 ? new Color32(d[o], d[o + 1], d[o + 2], d[o + 3]) : new Color32(d[o], d[o], d[o], 255); break;
                }
            }
            return px;
        }
        public Color[] GetPixels() { Color32[] p = GetPixels32(); var c = new Color[p.Length]; for (int i = 0; i < p.Length; i++) c[i] = p[i]; return c; }
        /// <summary>
        /// Coordinates are always clamped here, unlike Unity, which clamps or repeats them
        /// according to wrapMode.
        /// </summary>
        public Color GetPixel(int x, int y)
        {
            Color32[] p = GetPixels32();
            x = Mathf.Clamp(x, 0, m_Width - 1); y = Mathf.Clamp(y, 0, m_Height - 1);
            return p[y * m_Width + x];
        }
        public void SetPixels32(Color32[] colors) { SetPixels32(colors, 0); }
        /// <summary>
        /// Turns any format but RGB24 into RGBA32 here, unlike Unity, which keeps the texture's
        /// format.
        /// </summary>
        public void SetPixels32(Color32[] colors, int miplevel)
        {
            m_Format = m_Format == TextureFormat.RGB24 ? m_Format : TextureFormat.RGBA32;
            int bpp = Bpp(m_Format);
            m_External = IntPtr.Zero;
            m_Data = new byte[m_Width * m_Height * bpp];
            for (int i = 0; i < colors.Length && i < m_Width * m_Height; i++)
            {
                int o = i * bpp;
                m_Data[o] = colors[i].r; m_Data[o + 1] = colors[i].g; m_Data[o + 2] = colors[i].b;
                if (bpp == 4) m_Data[o + 3] = colors[i].a;
            }
        }
        public void SetPixels(Color[] colors) { var c = new Color32[colors.Length]; for (int i = 0; i < c.Length; i++) c[i] = colors[i]; SetPixels32(c); }
        public void SetPixel(int x, int y, Color color)
        {
            Color32[] p = GetPixels32();
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            p[y * m_Width + x] = color;
            SetPixels32(p);
        }
        public bool Resize(int width, int height) { return Resize(width, height, m_Format, mipmapCount > 1); }
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            m_Width = width; m_Height = height; m_Format = format; m_External = IntPtr.Zero;
            m_Data = new byte[width * height * Bpp(format)];
            return true;
        }
        public bool Reinitialize(int width, int height) { return Resize(width, height); }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        /// <summary>
        /// Returns the raw pixel bytes, not a PNG file as Unity does.
        /// </summary>
        public byte[] EncodeToPNG() { return GetRawTextureData(); }

        // Wraps a texture made by a native plug-in: its pixels are read from that memory.
        public static Texture2D CreateExternalTexture(int width, int height, TextureFormat format, bool mipChain, bool linear, IntPtr nativeTex)
        {
            var t = new Texture2D(width, height, format, mipChain, linear);
            t.m_External = nativeTex;
            return t;
        }
        public void UpdateExternalTexture(IntPtr nativeTex) { m_External = nativeTex; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; }
        public static RenderTexture active { get; set; }
        public bool Create() { return true; }
        public void Release() { }
    }

    public class UnityException : Exception { public UnityException(string message) : base(message) { } }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "" }; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot); }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Never null here, unlike Unity, which returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static int PropertyToID(string name) { return name.GetHashCode(); }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
        readonly HashSet<string> m_Keywords = new HashSet<string>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            foreach (var p in source.m_Props) m_Props[p.Key] = p.Value;
            foreach (string k in source.m_Keywords) m_Keywords.Add(k);
            renderQueue = source.renderQueue;
        }
        internal Material() { }
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        /// <summary>
        /// _MainTex and _Color count as present on every material here, unlike Unity, where the
        /// shader decides.
        /// </summary>
        public bool HasProperty(string name) { return m_Props.ContainsKey(name) || name == "_MainTex" || name == "_Color"; }
        public void SetTexture(string name, Texture value) { m_Props[name] = value; }
        public Texture GetTexture(string name) { return m_Props.TryGetValue(name, out object v) ? v as Texture : null; }
        public void SetFloat(string name, float value) { m_Props[name] = value; }
        public float GetFloat(string name) { return m_Props.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public void SetInt(string name, int value) { m_Props[name] = (float)value; }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public void SetColor(string name, Color value) { m_Props[name] = value; }
        public Color GetColor(string name) { return m_Props.TryGetValue(name, out object v) && v is Color c ? c : Color.white; }
        public void SetVector(string name, Vector4 value) { m_Props[name] = value; }
        public Vector4 GetVector(string name) { return m_Props.TryGetValue(name, out object v) && v is Vector4 c ? c : Vector4.zero; }
        public void SetTextureScale(string name, Vector2 value) { m_Props[name + "_ST_scale"] = value; }
        public Vector2 GetTextureScale(string name) { return m_Props.TryGetValue(name + "_ST_scale", out object v) ? (Vector2)v : Vector2.one; }
        public void SetTextureOffset(string name, Vector2 value) { m_Props[name + "_ST_offset"] = value; }
        public Vector2 GetTextureOffset(string name) { return m_Props.TryGetValue(name + "_ST_offset", out object v) ? (Vector2)v : Vector2.zero; }
        public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return m_Keywords.Contains(keyword); }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector2[] uv2 { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
        public Color[] colors { get; set; } = new Color[0];
        public int vertexCount { get { return vertices.Length; } }
        public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; uv2 = new Vector2[0]; triangles = new int[0]; colors = new Color[0]; }
        /// <summary>
        /// This and RecalculateNormals are empty here, unlike Unity, which computes bounds and
        /// normals from the vertices and triangles.
        /// </summary>
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
        public void MarkDynamic() { }
    }

    public class MeshFilter : Component
    {
        Mesh m_Mesh;
        /// <summary>
        /// Returns the same Mesh as sharedMesh here, unlike Unity, which copies the shared mesh on
        /// first access.
        /// </summary>
        public Mesh mesh { get { if (m_Mesh == null) m_Mesh = new Mesh(); return m_Mesh; } set { m_Mesh = value; } }
        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
    }

    public class Renderer : Component
    {
        Material m_Material;
        public bool enabled { get; set; } = true;
        /// <summary>
        /// Only enabled and active here, unlike Unity, where it means some camera sees the
        /// renderer.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; } }
        /// <summary>
        /// Gives the shared material itself here, unlike Unity, which makes a copy on first access.
        /// </summary>
        public Material material { get { if (m_Material == null) m_Material = new Material(Shader.Find("Standard")); return m_Material; } set { m_Material = value; } }
        public Material[] materials { get { return new[] { material }; } set { if (value != null && value.Length > 0) m_Material = value[0]; } }
        public Material[] sharedMaterials { get { return new[] { m_Material }; } set { if (value != null && value.Length > 0) m_Material = value[0]; } }
        public int sortingOrder { get; set; }
    }
    public class MeshRenderer : Renderer { }

    public class Collider : Component { public bool enabled { get; set; } = true; }
    public class BoxCollider : Collider { }
    public class SphereCollider : Collider { }
    public class MeshCollider : Collider { }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public class Camera : Behaviour
    {
        public static Camera main { get { foreach (Camera c in Object.FindObjectsOfType<Camera>()) if (c.CompareTag("MainCamera")) return c; return null; } }
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f, farClipPlane = 1000f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float depth;
        public int cullingMask = -1;
        public Color backgroundColor = Color.black;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Rect rect = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture;
        public float aspect { get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; } }
        public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        /// <summary>
        /// Both return the point unchanged here, unlike Unity, which projects it through the
        /// camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p) { return p; }
        public Vector3 ScreenToWorldPoint(Vector3 p) { return p; }
        public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Math.Max(1, Screen.width), p.y / Math.Max(1, Screen.height), p.z); }
        /// <summary>
        /// Ignores the point and casts along the camera's forward axis, unlike Unity, which casts
        /// through that screen point.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 p) { return new Ray(transform.position, transform.forward); }
        public void Render() { }
    }
    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float d) { return origin + direction * d; }
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public int fontSize { get { return 14; } }
        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
        public void RequestCharactersInTexture(string characters) { }
        // A fixed-pitch stand-in: each character advances by about half the font size (CJK by the full size).
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size)
        {
            int s = size <= 0 ? 14 : size;
            info = new CharacterInfo { index = ch, advance = ch > 0x2E80 ? s : (s + 1) / 2, size = s };
            return true;
        }
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style) { return GetCharacterInfo(ch, out info, size); }
        public bool GetCharacterInfo(char ch, out CharacterInfo info) { return GetCharacterInfo(ch, out info, 14); }
        public static Font CreateDynamicFontFromOSFont(string fontname, int size) { return new Font(fontname); }
    }
    public struct CharacterInfo { public int index, advance, size; public FontStyle style; }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
        public int channels { get; internal set; } = 2;
        public int frequency { get; internal set; } = 48000;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) { return new AudioClip { name = name, channels = channels, frequency = frequency, length = (float)lengthSamples / frequency }; }
    }
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool mute, loop, playOnAwake = true;
        public float pitch = 1f;
        public bool isPlaying { get; private set; }
        public float time { get; set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void UnPause() { isPlaying = true; }
        public void PlayOneShot(AudioClip clip) { }
    }
    public enum AudioSpeakerMode { Mono = 1, Stereo = 2, Quad = 3, Surround = 4, Mode5point1 = 5, Mode7point1 = 6, Prologic = 7 }
    public struct AudioConfiguration
    {
        public AudioSpeakerMode speakerMode;
        public int dspBufferSize, sampleRate, numRealVoices, numVirtualVoices;
    }
    public static class AudioSettings
    {
        public delegate void AudioConfigurationChangeHandler(bool deviceWasChanged);
        public static event AudioConfigurationChangeHandler OnAudioConfigurationChanged;
        static AudioConfiguration s_Config = new AudioConfiguration { speakerMode = AudioSpeakerMode.Stereo, sampleRate = 48000, dspBufferSize = 1024, numRealVoices = 32, numVirtualVoices = 512 };
        public static int outputSampleRate { get { return s_Config.sampleRate; } }
        public static AudioSpeakerMode speakerMode { get { return s_Config.speakerMode; } }
        public static AudioConfiguration GetConfiguration() { return s_Config; }
        public static bool Reset(AudioConfiguration config) { s_Config = config; OnAudioConfigurationChanged?.Invoke(false); return true; }
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();
        public void Play(string stateName) { m_Params["__state"] = stateName; }
        public void SetTrigger(string name) { m_Params[name] = true; }
        public void SetBool(string name, bool value) { m_Params[name] = value; }
        public bool GetBool(string name) { return m_Params.TryGetValue(name, out object v) && v is bool b && b; }
        public void SetFloat(string name, float value) { m_Params[name] = value; }
        public void SetInteger(string name, int value) { m_Params[name] = value; }
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
        public AnimationCurve() : this(new Keyframe[0]) { }
        public int length { get { return keys.Length; } }
        public Keyframe this[int index] { get { return keys[index]; } }
        public void AddKey(float time, float value)
        {
            var list = new List<Keyframe>(keys) { new Keyframe(time, value) };
            list.Sort((a, b) => a.time.CompareTo(b.time));
            keys = list.ToArray();
        }
        // Hermite interpolation between keys, clamped at the ends.
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            if (time >= keys[keys.Length - 1].time) return keys[keys.Length - 1].value;
            for (int i = 0; i < keys.Length - 1; i++)
            {
                Keyframe a = keys[i], b = keys[i + 1];
                if (time > b.time) continue;
                float dt = b.time - a.time;
                if (dt <= 0f) return b.value;
                float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
                return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
            }
            return keys[keys.Length - 1].value;
        }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float s = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, s), new Keyframe(timeEnd, valueEnd, s, 0f));
        }
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }
    }

    public static class GL
    {
        delegate void RenderEvent(int eventId);
        // Calls the native plug-in's render function, as the render thread would.
        public static void IssuePluginEvent(IntPtr callback, int eventID)
        {
            if (callback == IntPtr.Zero) return;
            // Runs the callback at once on the calling thread, where Unity queues it for the
            // render thread.
            Marshal.GetDelegateForFunctionPointer<RenderEvent>(callback)(eventID);
        }
        public static void IssuePluginEvent(int eventID) { }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
    }
}
