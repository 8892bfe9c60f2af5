// Stand-in for the Unity engine: the Android Java bridge, inert on the desktop.
namespace UnityEngine
{
    public class AndroidJavaProxy
    {
        public readonly string javaInterface;
        public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }
    }

    public class AndroidJavaObject { }
}
