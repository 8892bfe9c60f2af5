// Stand-in for TNet (Tasharen Network): its pooled packet Buffer and the Tools address helpers.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;

namespace TNet
{
    // A growable byte buffer over a MemoryStream, taken from and returned to a pool.
    // Packets are framed by a 4-byte little-endian length at their start that counts the whole packet, itself included.
    public class Buffer
    {
        static readonly Stack<Buffer> s_Pool = new Stack<Buffer>();
        readonly MemoryStream m_Stream = new MemoryStream();
        readonly BinaryWriter m_Writer;
        readonly BinaryReader m_Reader;
        int m_Size, m_Counter;
        bool m_Writing, m_InPool;

        Buffer() { m_Writer = new BinaryWriter(m_Stream); m_Reader = new BinaryReader(m_Stream); }

        public static int poolCount { get { lock (s_Pool) return s_Pool.Count; } }

        // A cleared buffer; markAsUsed counts one user, whose Recycle returns it to the pool.
        public static Buffer Create() { return Create(true); }
        public static Buffer Create(bool markAsUsed)
        {
            Buffer b = null;
            lock (s_Pool) if (s_Pool.Count > 0) b = s_Pool.Pop();
            if (b == null) b = new Buffer();
            b.m_InPool = false;
            b.m_Counter = markAsUsed ? 1 : 0;
            return b;
        }

        // Recycles every buffer in the queue and empties it.
        public static void Recycle(Queue<Buffer> list)
        {
            lock (list)
            {
                while (list.Count > 0) list.Dequeue().Recycle();
            }
        }

        public void MarkAsUsed() { Interlocked.Increment(ref m_Counter); }

        // One user less; with none left the buffer is cleared and pooled.
        public void Recycle()
        {
            if (Interlocked.Decrement(ref m_Counter) > 0) return;
            lock (s_Pool)
            {
                if (m_InPool) return;
                m_InPool = true;
                Clear();
                s_Pool.Push(this);
            }
        }

        public void Clear() { m_Size = 0; m_Writing = false; m_Stream.SetLength(0); m_Stream.Position = 0; }

        // The underlying array: valid bytes are [0, total length); while reading, [position, position + size).
        public byte[] buffer { get { return m_Stream.GetBuffer(); } }
        public int position { get { return (int)m_Stream.Position; } set { m_Stream.Position = value; } }
        // Writing: the bytes written; reading: the bytes left to read.
        public int size { get { return m_Writing ? (int)m_Stream.Position : m_Size - (int)m_Stream.Position; } }

        // append false starts over; true writes after what the buffer holds.
        public BinaryWriter BeginWriting(bool append)
        {
            if (!append || !m_Writing && m_Size == 0) { m_Stream.SetLength(0); m_Stream.Position = 0; }
            else if (!m_Writing) m_Stream.Position = m_Size;
            m_Writing = true;
            return m_Writer;
        }

        // Reading from the start (or startOffset) of what was written.
        public BinaryReader BeginReading() { return BeginReading(0); }
        public BinaryReader BeginReading(int startOffset)
        {
            if (m_Writing) { m_Writing = false; m_Size = (int)m_Stream.Position; }
            m_Stream.Position = Math.Min(startOffset, m_Size);
            return m_Reader;
        }

        // The int at offset (absolute), or -1 when fewer than 4 bytes are there.
        public int PeekInt(int offset)
        {
            int length = m_Writing ? (int)m_Stream.Length : m_Size;
            if (offset < 0 || offset + 4 > length) return -1;
            return BinaryPrimitives.ReadInt32LittleEndian(new ReadOnlySpan<byte>(m_Stream.GetBuffer(), offset, 4));
        }

        // Frames what was written as one packet: puts its total length (header included) in front; returns that length.
        public int EndPacket()
        {
            int body = m_Writing ? (int)m_Stream.Position : m_Size;
            byte[] data = new byte[body + 4];
            BinaryPrimitives.WriteInt32LittleEndian(data, body + 4);
            Array.Copy(m_Stream.GetBuffer(), 0, data, 4, body);
            m_Stream.SetLength(0);
            m_Stream.Write(data, 0, data.Length);
            m_Writing = true;
            return data.Length;
        }
    }

    public static class Tools
    {
        // This machine's first IPv4 address on an interface that is up (not loopback), else 127.0.0.1.
        public static IPAddress localAddress
        {
            get
            {
                try
                {
                    foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                    {
                        if (ni.OperationalStatus != OperationalStatus.Up || ni.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
                        foreach (UnicastIPAddressInformation a in ni.GetIPProperties().UnicastAddresses)
                            if (a.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a.Address)) return a.Address;
                    }
                }
                catch (Exception) { }
                return IPAddress.Loopback;
            }
        }

        // The /24 subnet of an IPv4 address as text ("192.168.1"), so two results compare with ==; null otherwise.
        public static string GetSubnet(IPAddress ip)
        {
            if (ip == null) return null;
            if (ip.IsIPv4MappedToIPv6) ip = ip.MapToIPv4();
            if (ip.AddressFamily != AddressFamily.InterNetwork) return null;
            byte[] b = ip.GetAddressBytes();
            return b[0] + "." + b[1] + "." + b[2];
        }
    }
}
