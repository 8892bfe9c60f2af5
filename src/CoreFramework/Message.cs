using System;
using System.Collections.Generic;

namespace CoreFramework
{
    /// <summary>
    /// Base of every message; listeners register by message class and are called at once, in order.
    /// </summary>
    public class Message
    {
        private static readonly Dictionary<Type, List<Delegate>> mListeners = new Dictionary<Type, List<Delegate>>();
        private readonly Dictionary<int, object> mParams = new Dictionary<int, object>();

        public static void AddListener<T>(Action<T> listener) where T : Message
        {
            if (listener == null) return;
            List<Delegate> list;
            if (!mListeners.TryGetValue(typeof(T), out list))
            {
                list = new List<Delegate>();
                mListeners[typeof(T)] = list;
            }
            list.Add(listener);
        }

        public static void RemoveListener<T>(Action<T> listener) where T : Message
        {
            List<Delegate> list;
            if (listener != null && mListeners.TryGetValue(typeof(T), out list))
                list.Remove(listener);
        }

        // Delivered by the message's own class and its base classes up to T, so Send<HardwareCommandBase>(rsp)
        // reaches the listeners of the RSP class, and a device's own subclass of a command those of the command.
        public static void Send<T>(T msg) where T : Message
        {
            if (msg == null) return;
            for (Type t = msg.GetType(); t != null; t = t == typeof(T) ? null : t.BaseType)
            {
                List<Delegate> list;
                if (!mListeners.TryGetValue(t, out list)) continue;
                foreach (Delegate d in list.ToArray())
                {
                    // A listener taken off by an earlier one during this send is not called.
                    if (list.Contains(d))
                        d.DynamicInvoke(msg);
                }
            }
        }

        public void AddParam<T>(T value, int index)
        {
            mParams[index] = value;
        }

        public T GetParam<T>(int index)
        {
            object value;
            return mParams.TryGetValue(index, out value) && value is T ? (T)value : default(T);
        }
    }

    public class Simple_Msg : Message
    {
        public static void Send<T>() where T : Simple_Msg, new()
        {
            Message.Send(new T());
        }
    }

    public class Bool_Base_Msg : Message
    {
        public bool _Value;

        public static void Send<T>(bool value) where T : Bool_Base_Msg, new()
        {
            T msg = new T();
            msg._Value = value;
            Message.Send(msg);
        }
    }
}
