/*
 * Drives TNet's TcpProtocol client against loopback TcpListener peers inside a test host, stepping
 * frames with Scene.Frames. A frame on the wire is a little-endian int32 length that counts its
 * own 4 bytes, followed by a BinaryWriter string. Packet builds that layout on the peer side and
 * ReadPacket reads it back, so both directions are checked against the same format. The single
 * test covers a failed connect, send order behind a large packet, split receives, a server drop
 * with reconnect, and close.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TNet;
using UnityEngine;
using Xunit;

namespace PiPlayer.Tests
{
    public class TcpProtocolTests
    {
        /// <summary>
        /// Runs up to 200 frames, stopping early once done holds, and returns the final check.
        /// </summary>
        static bool Until(Func<bool> done)
        {
            for (int i = 0; i < 200 && !done(); i++) Scene.Frames(1);
            return done();
        }

        /// <summary>
        /// Example: "a" gives the body 01 61, so the packet is 06 00 00 00 01 61.
        /// </summary>
        static byte[] Packet(string text)
        {
            var body = new MemoryStream();
            new BinaryWriter(body).Write(text);
            var p = new MemoryStream();
            var w = new BinaryWriter(p);
            w.Write((int)body.Length + 4);
            w.Write(body.ToArray());
            return p.ToArray();
        }

        // One framed packet from the client: its text, or null when the client closed the connection.
        static string ReadPacket(Socket s)
        {
            // A new reader per call reads one frame; an end of stream while reading gives null.
            var r = new BinaryReader(new NetworkStream(s));
            try { int len = r.ReadInt32(); return new BinaryReader(new MemoryStream(r.ReadBytes(len - 4))).ReadString(); }
            catch (EndOfStreamException) { return null; }
        }

        [Fact]
        public void ClientConnectsSendsFramedPacketsDeliversOnePerFrameReconnectsAndCloses()
        {
            using (new TestHost())
            {
                var server = new TcpListener(IPAddress.Loopback, 0);
                server.Start();
                int port = ((IPEndPoint)server.LocalEndpoint).Port;
                Assert.NotNull(Loom.Instance);
                var events = new ConcurrentQueue<string>();
                var received = new List<string>();
                // With no server a connect fails and says so (on a client of its own, as it closes after saying so).
                TcpProtocol tcp = Scene.Place<TcpProtocol>("TcpNone");
                // Binding and then stopping a listener leaves a port with nothing behind it, so
                // the connect is refused and the error callback fires.
                var none = new TcpListener(IPAddress.Loopback, 0);
                none.Start();
                tcp.Init("127.0.0.1", ((IPEndPoint)none.LocalEndpoint).Port);
                none.Stop();
                string failed = null;
                tcp.ReConnect(null, e => failed = e);
                Assert.True(Until(() => failed != null));
                Assert.False(tcp.isConnected);

                tcp = Scene.Place<TcpProtocol>("Tcp");

                // The receive callback skips the 4-byte length and reads the string, collecting
                // texts in delivery order.
                tcp.Init("127.0.0.1", port, s => events.Enqueue("connect " + s), s => events.Enqueue("disconnect " + s), e => events.Enqueue("error"),
                    (sock, buf) => { BinaryReader r = buf.BeginReading(); r.ReadInt32(); received.Add(r.ReadString()); }, TcpProtocol.NetMode.LoopReceive);
                tcp.Connect(tcp.tcpEndPoint);
                Socket peer = server.AcceptSocket();
                Assert.True(Until(() => tcp.isConnected));
                Assert.Equal(new[] { "connect CONNECT_SUCCESS" }, events);

                // A packet larger than the socket buffers stays in flight while the next three are sent.
                string big = new string('x', 16 << 20);
                // 16 << 20 is 16,777,216 characters, far past the socket buffers, so the next
                // sends queue behind it; the peer must still get all four packets in order.
                tcp.BeginSend().Write(big);
                tcp.EndSend();
                for (int i = 0; i < 3; i++) { tcp.BeginSend().Write("p" + i); tcp.EndSend(); }
                Assert.Equal(big, ReadPacket(peer));
                for (int i = 0; i < 3; i++) Assert.Equal("p" + i, ReadPacket(peer));
                Thread.Sleep(200);
                // Nothing beyond the four packets was sent.
                Assert.Equal(0, peer.Available);

                // Three packets, the last split across two writes, are delivered one a frame.
                byte[] c = Packet("c");
                var all = new List<byte>(Packet("a"));
                all.AddRange(Packet("b"));
                // c[..3] cuts packet c inside its 4-byte length, so the client must hold a partial
                // header until the rest arrives 100 ms later.
                all.AddRange(c[..3]);
                peer.Send(all.ToArray());
                Thread.Sleep(100);
                peer.Send(c[3..]);
                for (int n = 0; n < 200 && received.Count < 3; n++)
                {
                    int before = received.Count;
                    Scene.Frames(1);
                    // At most one packet is delivered per frame, even with a and b buffered
                    // together.
                    Assert.InRange(received.Count - before, 0, 1);
                }
                Assert.Equal(new[] { "a", "b", "c" }, received);

                // The server drops the link: the client notices, then reconnects.
                peer.Close();
                // Closing the peer makes the client stop trying to connect and report a
                // disconnect.
                Assert.True(Until(() => !tcp.isTryingToConnect));
                Assert.Contains("disconnect disconnect", events);
                string reconnected = null;
                tcp.ReConnect(s => reconnected = s);
                peer = server.AcceptSocket();
                Assert.True(Until(() => reconnected != null));
                Assert.Equal("Connect Success", reconnected);
                tcp.BeginSend().Write("again");
                tcp.EndSend();
                Assert.Equal("again", ReadPacket(peer));

                // Close reports "close", and the peer then reads end of stream.
                tcp.Close();
                Assert.False(tcp.isConnected);
                Assert.Null(ReadPacket(peer));
                Assert.Contains("disconnect close", events);

                peer.Close();
            }
        }
    }
}
