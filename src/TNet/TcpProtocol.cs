/*
 * Keeps one TCP client connection inside a Unity component: Init or Connect sets the endpoint and
 * callbacks, and ConnectToTcpEndPoint starts an async connect plus a watchdog thread that abandons
 * it after a timeout and tries the fallback endpoint once. Outgoing buffers wait in mOut with only
 * the head in flight, and OnSend starts the next one. Incoming bytes are gathered by OnReceive and
 * ProcessBuffer, which cut the stream into length-prefixed packets and put them in mIn. Update
 * hands at most one queued packet per frame to _onReceiveData. Socket callbacks and the main
 * thread share mIn, mOut, mSocket and stage, and only the two queues are locked.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Collections;

namespace TNet
{
	[Serializable]
	public class TcpProtocol : MonoBehaviour
	{

		public string Tag;
		
		/// <summary>
		/// Default only; Init replaces it and builds tcpEndPoint from it.
		/// </summary>
		public string mServerIP = "192.168.0.1";
		public int mPort = 8888;
		/// <summary>
		/// These handlers can be raised from socket callback threads as well as the main thread,
		/// since SetStage and Error are called inside OnConnectResult, OnSend and OnReceive.
		/// </summary>
		public Action<string> _onError;
		public Action<string> _onConnect;
		public Action<string> _onDisconnect;
		public Action<Socket, Buffer> _onReceiveData;
		//////////////////////////////////////////
		public Stage stage = Stage.NotConnected;
		/// <summary>
		/// Set by Init, Connect and ConnectToFallback, and overwritten by StartReceiving with the
		/// socket's actual remote endpoint.
		/// </summary>
		public IPEndPoint tcpEndPoint;
		/// <summary>
		/// Second endpoint, tried at most once; ConnectToFallback clears it when it uses it.
		/// </summary>
		private IPEndPoint mFallback;
		private Socket mSocket;

		/// <summary>
		/// Milliseconds: DateTime ticks are 100 ns, so dividing by 10000 gives ms. Refreshed when
		/// receiving starts and on every completed receive.
		/// </summary>
		public long lastReceivedTime;

		#region 连接超时
		/// <summary>
		/// How long the CancelConnect watchdog waits for BeginConnect before closing the socket.
		/// </summary>
		private int millisecondsConnectTimeout = 2000;
		#endregion

		#region 报文缓存
		/// <summary>
		/// Filled by ProcessBuffer on the receive thread and drained by ReceivePacket; the head of
		/// mOut is the buffer currently being sent.
		/// </summary>
		private Queue<Buffer> mIn = new Queue<Buffer>();
		private Queue<Buffer> mOut = new Queue<Buffer>();
		#endregion

		#region 发送缓存
		/// <summary>
		/// Static, so every TcpProtocol instance shares it; it holds the packet being written
		/// between BeginSend and EndSend.
		/// </summary>
		private static Buffer mBuffer = null;
		#endregion

		#region 收包缓存
		/// <summary>
		/// Collects received bytes across several receives until they form whole packets; null when
		/// nothing is pending.
		/// </summary>
		private Buffer mReceiveBuffer;
		/// <summary>
		/// Scratch array for each BeginReceive, so one receive delivers at most bufferSize (8192)
		/// bytes.
		/// </summary>
		private byte[] mTemp = new byte[bufferSize];
		// The socket whose receive loop runs: OnReceive starts each next receive into mTemp itself.
		private Socket mReceivingSocket;
		/// <summary>
		/// Total length of the packet at mOffset, read from its 4-byte prefix; 0 means the prefix
		/// hasn't been read yet.
		/// </summary>
		private int mExpected = 0;
		/// <summary>
		/// Start of the first unconsumed byte in mReceiveBuffer; consumed packets stay in the
		/// buffer until an exact fit resets it.
		/// </summary>
		private int mOffset = 0;
		private bool mNoDelay = false;
		#endregion
		/// <summary>
		/// Whether the connection is active.
		/// </summary>
		public bool isConnected { get { return stage == Stage.Connected; } }

		/// <summary>
		/// Whether the underlying socket is connected or connecting (it's very rare for this to be false).
		/// </summary>
		public bool isSocketConnected { get { return mSocket != null && mSocket.Connected; } }

		/// <summary>
		/// Whether the socket is currently trying to connect.
		/// </summary>
		public bool isTryingToConnect
		{
			get
			{
				// True whenever a socket object exists, so it also stays true after the connection
				// succeeds.
				return mSocket != null;
			}
		}

		/// <summary>
		/// Whether the socket doesn't delays sends the data in its buffer.
		/// </summary>
		public bool noDelay
		{
			get
			{
				return mNoDelay;
			}

			set
			{
				if (mNoDelay != value)
				{
					mNoDelay = value;
					// The option is pushed only when the value changes, and it goes to the current
					// socket, so mSocket must exist when this is set.
					mSocket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.NoDelay, mNoDelay);
				}
			}
		}

		/// <summary>
		/// Returns the player readable IP+port combo.
		/// </summary>
		public string address {
			get
			{
				// Placeholder text shown before Init or Connect has set an endpoint.
				if (tcpEndPoint == null) return "0.0.0.0:0";
				return tcpEndPoint.ToString();
			}
		}
		void Update()
		{
			if (tcpEndPoint!=null && isConnected)
			{
				Buffer buffer;

				// Only one packet is taken per frame, so a burst of N packets reaches
				// _onReceiveData over N frames.
				if (ReceivePacket(out buffer))
				{
					_onReceiveData.Excute(mSocket, buffer);
				}
					
			}
		}
		private void OnDestroy()
		{
			Debug.LogWarning("OnDestroy");
			// Aborts every connect watchdog, then closes the socket directly, so no disconnect
			// callback is raised.
			for (int i = 0; i != listSocketThread.Count; i++) 
			{
				listSocketThread[i].Abort ();
			}


			if (mSocket!=null) 
			{
				mSocket.Close ();
				mSocket = null;
			}

		}
		/// <summary>
		///	Doesn't need to be called in UDP
		/// 用户初始化TCP通讯管理器
		/// </summary>
		public void Init(string serverIP, int msgPort, Action<string> OnConnect = null, Action<string> OnDisconnect = null, Action<string> OnError = null, Action<Socket, Buffer> OnReceiveData = null, NetMode netMode = NetMode.SendAndReceive)
		{
			// Clearing first means calling Init again replaces the handlers instead of stacking a
			// second copy.
			_onConnect = null;
			_onDisconnect = null;
			_onError = null;
			_onReceiveData = null;


			mServerIP = serverIP;
			mPort = msgPort;

			_onConnect += OnConnect;
			_onDisconnect += OnDisconnect;
			_onError += OnError;
			_onReceiveData += OnReceiveData;
			_NetMode = netMode;

			// IPAddress.Parse accepts only a literal address, not a host name, and throws on
			// anything else.
			tcpEndPoint = new IPEndPoint(IPAddress.Parse(mServerIP), mPort);
			Debug.LogFormat("TCP Init IP : {0} port: {1}", serverIP, msgPort);

		}
		/// <summary>
		/// 连接TCP服务
		/// </summary>
		public void Connect(IPEndPoint externalIP, IPEndPoint internalIP = null)
		{
			ATrace.Log("Connect TNProtocol", "NetWork");
			// The internal endpoint is preferred when this machine shares its subnet; the other
			// endpoint becomes the fallback.
			if (internalIP != null && Tools.GetSubnet(Tools.localAddress) == Tools.GetSubnet(internalIP.Address))
			{
				tcpEndPoint = internalIP;
				mFallback = externalIP;
			}
			else
			{
				tcpEndPoint = externalIP;
				mFallback = internalIP;
			}
			ConnectToTcpEndPoint();
		}
		/// <summary>
		/// Connect to the specified end point.
		/// </summary>
		public bool ConnectToTcpEndPoint(Package package = null)
		{
			ATrace.Log("ConnectToTcpEndPoint " + (tcpEndPoint != null ? tcpEndPoint.Address : null));
			if (tcpEndPoint != null)
			{
				SetStage(Stage.Connecting);
				ATrace.Log("stage = Stage.Connecting;");
				try
				{
					// Each attempt makes a new socket and replaces mSocket, which lets
					// OnConnectResult ignore callbacks from earlier attempts.
					mSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
					if (package == null)
					{
						package = new Package();
					}

					package.socket = mSocket;
					// Try to connect
					IAsyncResult result = mSocket.BeginConnect(tcpEndPoint, OnConnectResult, package);

					// Skip socket connection hard-coded timing to handle the cancel link
					Thread thread = new Thread(CancelConnect);
					listSocketThread.Add(thread);
					thread.Start(result);

					// True only means the attempt started; success or failure arrives later
					// through OnConnectResult or CancelConnect.
					return true;
				}
				catch (System.Exception ex)
				{
					Error(ex.Message); 
				}
			}
			else
			{
				if (tcpEndPoint == null)
				{
					Error("IPEndPoint is Null !"); 
				}
				else                
				{
					Error("Unable to resolve the specified address  " + tcpEndPoint.Address + ":" + tcpEndPoint.Port); 
				}
				
			}
			return false;
		}

		/// <summary>
		/// TCP重连
		/// </summary>
		public void ReConnect(Action<string> onConnectSuc = null, Action<string> onConnectFailed = null)
		{
			// Reuses the current tcpEndPoint and sends these one-shot callbacks through the
			// Package, apart from the handlers set in Init.
			ConnectToTcpEndPoint(new Package(onConnectSuc, onConnectFailed));

		}

		/// <summary>
		///连接回调
		/// </summary>
		private void OnConnectResult(IAsyncResult result)
		{
			// Runs on a thread-pool thread; the Package carries the socket and the per-attempt
			// callbacks given to BeginConnect.
			Package package = (Package)result.AsyncState;
			Socket socket = package.socket;
			Debug.Log("OnConnectResult :" + socket.AddressFamily);

            if (socket == null)
            {
                return;
            }

                // Ignore sockets that are no longer used
            if (mSocket != null && socket == mSocket)
			{
				bool success = true;
				string error = "Failed to connect";

				// Retrieve the connection status
				try
				{
					// EndConnect throws when the connect failed; the catch closes the socket and
					// keeps the exception text.
					socket.EndConnect(result);
				}
				catch (Exception ex)
				{
					if (socket == mSocket) mSocket = null;
					socket.Close();
					error = ex.Message;
					success = false;
					
				}
				
				// Connection Successful!
				if (success)
				{
					Debug.Log("OnConnectResult Success");
					// This raises _onConnect on the callback thread, while the package's success
					// callback goes through Loom to the main thread.
					SetStage(Stage.Connected,NET_MESSAGE.CONNECT_SUCCESS);

					// In LoopReceive mode receiving starts now; in SendAndReceive mode it starts
					// after the first send completes, in OnSend.
					switch (_NetMode)
					{
						case NetMode.LoopReceive:
						{
							StartReceiving();
						}
						break;
					}
					Loom.QueueOnMainThread(() => {
						package.onConnectSuccess.Excute("Connect Success");

						},0);

				}
				else if (!ConnectToFallback())
                {
                    _onError.Excute(NET_MESSAGE.CONNECT_FAILURE);
                    Error(error);
					ATrace.Log(error, "NetWork");
					package.onConnectFailed.Excute(error);
                    Close();
				}
			}
		}

		/// <summary>
		/// 当超时时断开socket
		/// </summary>
		private void CancelConnect(object connectResult)
		{			
			IAsyncResult result = (IAsyncResult)connectResult;
			Package package = (Package)result.AsyncState;
			Socket socket = package.socket;


			// WaitOne returns false when the connect hasn't finished within the timeout, 2000 ms
			// by default; any exception while abandoning it is swallowed.
			if (result != null && !result.AsyncWaitHandle.WaitOne(millisecondsConnectTimeout, true))
			{
				try
				{
					if (socket != null)
                    {
						socket.Close();
						mSocket = null;

						if (!ConnectToFallback())
						{
							string errMsg = "ConnectTimeout，Unable to connect";
							Error(errMsg);

                            Loom.QueueOnMainThread(() =>
                            {
                                package.onConnectFailed.Excute(errMsg);
                            });
						    Close();
						}
                            
                        
                    }
					
				}
				catch(Exception ex)
				{

				}
			}
		}

		/// <summary>
		/// Try to connect to the fallback IP address, if we know what it is.
		/// </summary>
		private bool ConnectToFallback()
		{
			// Consuming the fallback stops retries from looping: if internal fails, external is
			// tried; if that fails too, this returns false and the caller reports the error.
			if (mFallback == null) return false;
			tcpEndPoint = mFallback;
			mFallback = null;
			return (tcpEndPoint!=null) && ConnectToTcpEndPoint();
		}

		/// <summary>
		/// Experimental 'raw connection' sending function. Sends a buffer without any size prefix or the call ID.
		/// </summary>

		public void SendTcpPacket(Buffer buffer)
		{
			buffer.MarkAsUsed();

			// When no socket is connected, the packet is recycled and dropped, and stage is set
			// without raising a callback.
			if (mSocket != null&& mSocket.Connected)
			{
				buffer.BeginReading();

				lock (mOut)
				{
					mOut.Enqueue(buffer);

					// Only one BeginSend is in flight at a time. If three packets are sent
					// quickly, the first goes out and the other two wait, and each OnSend starts
					// the next.
					if (mOut.Count > 1)
					{
						Debug.LogWarning("The out Quene Count is larger than 1 : " + mOut.Count + " !");
						return;
					}
					try
					{
						mSocket.BeginSend(buffer.buffer, buffer.position, buffer.size, SocketFlags.None, OnSend, buffer);
					}
					catch (Exception ex)
					{
						Error(ex.Message);
						Disconnect(); Release();
					}
				}
			}
			else
			{
				SetStage(Stage.NotConnected);
				buffer.Recycle();
			}
		}
		/// <summary>
		/// Send Async Result Callback
		/// </summary>

		void OnSend(IAsyncResult result)
		{
			// Completions that arrive after a disconnect are ignored, and mOut is not touched.
			if (stage == Stage.NotConnected)
			{
				return;
			}

			int bytesSent;

			try
			{
				// A failed EndSend disconnects and returns before the queue is changed.
				bytesSent = mSocket.EndSend(result);
			}
			catch (Exception ex) 
			{
				bytesSent = 0;
				Disconnect();
				Error(ex.Message);
				return;
			}

			lock (mOut)
			{
				// Remove the sent buffer
				mOut.Dequeue().Recycle();

				// Send all remaining bytes in the buffer -- if such a situation exists
				if (bytesSent > 0)
				{
					// Send the next buffer in the list
					Buffer buff = (mOut.Count == 0 ? null : mOut.Peek());

					if (buff != null)
					{
						mSocket.BeginSend(buff.buffer, buff.position, buff.size, SocketFlags.None, OnSend, buff);
					}
				}
				// The remote end point has closed the connection
				else Disconnect();
			}
			// In SendAndReceive mode every completed send calls StartReceiving; its
			// mReceivingSocket guard makes later calls do nothing once the loop runs on this
			// socket.
			switch (_NetMode)
			{
				case NetMode.SendAndReceive:
				{
					StartReceiving();
				}
				break;

			}
			
		}

		/// <summary>
		/// Setup TCP listener callback
		/// </summary>

		public void StartReceiving(Socket socket = null)
		{
			Debug.Log("StartReceiving");
			// Passing a socket adopts an already connected one, dropping the current connection
			// first.
			if (socket != null)
			{
				Disconnect();
				this.mSocket = socket;
			}
			// The guard stops a second BeginReceive into the shared mTemp while one is already
			// running on the same socket.
			if (mSocket != null && mSocket.Connected && mReceivingSocket != mSocket)
			{
				mReceivingSocket = mSocket;
				// Sets stage directly, so no _onConnect callback is raised here.
				stage = Stage.Connected;
				lastReceivedTime = DateTime.Now.Ticks / 10000;

				// Update the external IP endpoint to the connection's endpoint
				tcpEndPoint = (IPEndPoint)mSocket.RemoteEndPoint;

				try
				{
					mSocket.BeginReceive(mTemp, 0, mTemp.Length, SocketFlags.None, OnReceive, null);
				}
				catch (Exception ex)
				{
					Error(ex.Message);
					Disconnect();
				}
			}
		}
		/// <summary>
		/// When ProcessBuffer fails, this decides between calling StartReceiving and calling
		/// Disconnect.
		/// </summary>
		bool isLoopReceiveMsg = false;
		public void LoopReceiveMsg()
		{
			isLoopReceiveMsg = true;
			StartReceiving();
		}
		/// <summary>
		/// 获取收包队列的头部数据
		/// </summary>

		public bool ReceivePacket(out Buffer buffer)
		{
            // Count is read outside the lock; only Dequeue is guarded.
            if (mIn.Count > 0)
            {
				lock (mIn)
				{
					buffer = mIn.Dequeue();
					return true;

				}
			}
            else
            {
				buffer = null;
				return false;

			}


		}
		/// <summary>
		/// 收包回调
		/// </summary>
		void OnReceive(IAsyncResult result)
		{
			// Receives that complete after a disconnect end the loop here.
			if (stage == Stage.NotConnected)
			{
				Debug.Log("OnReceive Not Connected:");
				return;
			}

			int bytes = 0;

			try
			{
				bytes = mSocket.EndReceive(result);
				Debug.Log("OnReceive byte[] :" + bytes);
			}
			catch (Exception ex) 
			{
				Debug.Log("OnReceive Error:" + ex);
				Error(ex.Message);
				Disconnect();
				return;
			}
			Debug.Log("OnReceive:" + bytes);
			lastReceivedTime = DateTime.Now.Ticks / 10000;

			// If the last read resulted in a partial or complete packet...
			if (bytes != 0)
			{
				// Try to process it. If the processing is successful...
				if (ProcessBuffer(bytes))
				{
					if (stage == Stage.NotConnected)
						return;

					// Start listening for incoming data again
					try
					{
						mSocket.BeginReceive(mTemp, 0, mTemp.Length, SocketFlags.None, OnReceive, null);
					}
					catch (Exception ex)
					{
						ATrace.LogError(ex.Message);

						Disconnect();
					}
				}
				else
				{
					if (isLoopReceiveMsg)
					{
						StartReceiving();
					}
					else
					{
						Disconnect();
					}
				}
			}
			else Disconnect();
		}

		/// <summary>
		/// 拆包
		/// </summary>
		/// <param name="bytes"></param>
		bool ProcessBuffer(int bytes)
		{
			// The first chunk starts a fresh buffer; later chunks are written with
			// BeginWriting(true) into the existing one, so a packet split across receives ends up
			// in one place.
			if (mReceiveBuffer == null)
			{
				mReceiveBuffer = Buffer.Create();
				mReceiveBuffer.BeginWriting(false).Write(mTemp, 0, bytes);
			}
			else
			{
				mReceiveBuffer.BeginWriting(true).Write(mTemp, 0, bytes);
			}
			int available = mReceiveBuffer.size - mOffset;

			// At least 4 bytes are needed to read the length prefix.
			while (available >= 4)
			{
				if (mExpected == 0)
				{
					// The prefix counts the whole packet including itself, since exactly mExpected
					// bytes from mOffset are copied. Example: with 25 bytes available and a prefix
					// of 10, one packet is cut, mOffset becomes 10 and available 15; if the next
					// prefix is 20, the loop waits for more data.
					mExpected = mReceiveBuffer.PeekInt(mOffset);
					// A prefix of -1 stops parsing without an error; any other value of zero or
					// less closes the connection and returns false.
					if (mExpected == -1) break;
					if (mExpected <= 0) { Close(); return false; }
				}

				// An exact fit ends the stream data, so the buffer and offsets are reset and the
				// next receive starts a new buffer.
				if (available == mExpected)
				{
					int size = mExpected;
					Buffer buffer = Buffer.Create();
					buffer.BeginWriting(false).Write(mReceiveBuffer.buffer, mOffset, size);
					lock (mIn) mIn.Enqueue(buffer);
					mReceiveBuffer = null;
					mOffset = 0;
					mExpected = 0;
					break;
				}
				else if (available > mExpected)
				{
					int size = mExpected;
					Buffer buffer = Buffer.Create();
					buffer.BeginWriting(false).Write(mReceiveBuffer.buffer, mOffset, size);
					lock (mIn) mIn.Enqueue(buffer);
					available -= mExpected;
					mOffset += size;
					mExpected = 0;
					continue;
				}
				// Too few bytes: mExpected is kept so the prefix is not read again when more data
				// arrives.
				break;
			}
			return true;
		}

		/// <summary>
		/// Close the connection.
		/// </summary>
		public void Close()
		{
			// Raises _onDisconnect with "close"; mOffset is reset only when a socket was there to
			// close.
			SetStage(Stage.NotConnected, "close");
			if (mReceiveBuffer != null)
			{
				mReceiveBuffer.Recycle();
				mReceiveBuffer = null;
			}

			if (mSocket != null)
			{
				try { if (mSocket.Connected) mSocket.Shutdown(SocketShutdown.Both); mSocket.Close(); mOffset = 0; }
				catch (Exception) { }
				mSocket = null;
			}
		}

		/// <summary>
		/// Close the connection.
		/// </summary>
		public void Disconnect()
		{
			// Same teardown as Close, but it passes "disconnect" and leaves mOffset alone.
			SetStage(Stage.NotConnected, "disconnect");
			if (mReceiveBuffer != null)
			{
				mReceiveBuffer.Recycle();
				mReceiveBuffer = null;
			}

			if (mSocket != null)
			{
				try { if (mSocket.Connected) mSocket.Shutdown(SocketShutdown.Both); mSocket.Close(); }
				catch (Exception) { }
				mSocket = null;
			}
		}
		/// <summary>
		/// Close the connection.
		/// </summary>
		public void Release()
		{
			// No callback is raised; it also recycles every queued buffer in mIn and mOut.
			SetStage(Stage.NotConnected);

			if (mSocket != null)
			{
				try { if (mSocket.Connected) mSocket.Shutdown(SocketShutdown.Both); mSocket.Close(); }
				catch (Exception) { }
				mSocket = null;
			}
			Buffer.Recycle(mIn);
			Buffer.Recycle(mOut);
		}

		#region <static编码， 发包工具>
		public BinaryWriter BeginSend()
		{
			// BeginSend and EndSend must be paired: the caller writes the body through the
			// returned writer, and EndSend finishes the packet and queues it.
			mBuffer = Buffer.Create(false);
			return mBuffer.BeginWriting(false);
		}

		public void EndSend()
		{
			mBuffer.EndPacket();
			SendTcpPacket(mBuffer);
			mBuffer = null;
		}
		#endregion

		#region Logging functionality (Internal)


		/// <summary>
		/// Callbacks fire only when a message is passed, so calls without one just change stage;
		/// Connecting never raises any.
		/// </summary>
		void SetStage(Stage mStage, string param = null)
		{
			stage = mStage;
			if (param == null) return;
			if(mStage== Stage.Connecting)
			{

			}
			else if (mStage == Stage.Connected)
			{
				_onConnect.Excute(param);
			}
			else if(mStage== Stage.NotConnected)
			{
				_onDisconnect.Excute(param);

			}

		}

		/// <summary>
		/// 错误处理
		/// </summary>
		/// <param name="error"></param>
		void Error(string error)
		{
			Error(Buffer.Create(), error);
		}
		/// <summary>
		/// 错误处理
		/// </summary>
		/// <param name="buffer"></param>
		/// <param name="error"></param>
		void Error(Buffer buffer, string error)
		{
			// The Tag prefix shows which instance failed: Tag "Lobby" with "timeout" becomes
			// "[Lobby] timeout".
			error = "[" + Tag + "] " + error;
			_onError.Excute(error);
		}
		void UnityLog(string str)
		{

			Debug.LogWarning("[" + Tag + "] " + str);
		}
		void UnityLogError(string str)
		{

			Debug.LogError("[" + Tag + "] " + str);
		}
		#endregion

		#region TCP
		#region static


		/// <summary>
		/// Static and shared by all instances; it sets the size of each mTemp.
		/// </summary>
		static int bufferSize = 8192;
		/// <summary>
		/// Watchdog threads from every connect attempt, kept so OnDestroy can abort them; entries
		/// are never removed.
		/// </summary>
		List<Thread> listSocketThread = new List<Thread>();
		// 连接对象
		public NetMode _NetMode=NetMode.SendAndReceive;

		#endregion
		#endregion


		/// <summary>
		/// Passed as the AsyncState of BeginConnect so OnConnectResult and CancelConnect get the
		/// attempt's socket and its callbacks.
		/// </summary>
		public class Package
		{

			public Socket socket;
			public Action<string> onConnectSuccess;
			public Action<string> onConnectFailed;
			public Package() { }
			public Package(Action<string> mOnConnectSuccess, Action<string> mOnConnectFailed)
			{
				this.onConnectSuccess= mOnConnectSuccess;
				this.onConnectFailed= mOnConnectFailed;
							}
			public Package(Socket mSocket)
			{
				socket = mSocket;
				
			}
		}
		#region NetWork Message ENUM
		/// <summary>
		/// Fixed strings passed to _onConnect and _onError as connection results.
		/// </summary>
		public class NET_MESSAGE
		{
			/// <summary>
			/// 连接成功
			/// </summary>
			public static string CONNECT_SUCCESS = "CONNECT_SUCCESS";
			/// <summary>
			/// 连接失败
			/// </summary>
			public static string CONNECT_FAILURE = "CONNECT_FAILURE";


		}
		#endregion
		/// <summary>
		/// Connected is set after EndConnect succeeds or when StartReceiving takes a connected
		/// socket.
		/// </summary>
		public enum Stage
		{
			NotConnected,
			Connecting,
			Connected,
		}
		/// <summary>
		/// Chooses when receiving starts: after the first completed send, or right after
		/// connecting.
		/// </summary>
		public enum NetMode
		{
			SendAndReceive,
			LoopReceive
		}
	}
}
