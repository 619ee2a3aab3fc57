/*
 * Runs a framed TCP client across two threads. Connect starts a task that connects and reads,
 * queuing connected, data and closed events tagged with their TcpClient. LoopUpdate drains that
 * queue on the caller's thread, drops events from replaced clients, buffers bytes until the pack
 * manager reports whole frames, and passes each decoded pack to ProcessPack. Send writes
 * synchronously, and SendPeer fires once peerInterval seconds pass since the last keepalive or
 * connect.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Threading.Tasks;
using PrivetorLab.Core;
using RENNOTO;

namespace PrivetorLab.Net
{
	public enum KSocketStatus
	{
		DISCONNECTTED,
		CONNECTTED
	}

	// turns packs into frames and back
	public abstract class KPackMgr<T>
	{
		public abstract byte[] Encode(T pack);
		// length of the whole frame that starts at index, 0 while its header is not complete
		public abstract int GetFrameLength(byte[] data, int index, int count);
		public abstract T Decode(byte[] data, int index, int length);
	}

	// TCP client: reads on a worker thread, handles connect/close/packs on the thread that calls LoopUpdate
	public abstract class KSocket<T>
	{
		protected KPackMgr<T> _packMgr;
		public IActionHandler actionHandler;
		public float peerInterval = 30f;

		private TcpClient _client;
		private NetworkStream _stream;
		// worker -> LoopUpdate: (client, null = connected | byte[] = data | string = closed)
		private readonly ConcurrentQueue<Tuple<TcpClient, object>> _events = new ConcurrentQueue<Tuple<TcpClient, object>>();
		private byte[] _recvBuf = new byte[4096];
		private int _recvLen;
		private DateTime _peerTime;

		public KSocketStatus status { get; private set; }

		public bool IsConnected
		{
			get { return status == KSocketStatus.CONNECTTED; }
		}

		public void Connect(string host, int port)
		{
			// Closing first means events still queued from the old client no longer match _client
			// and are skipped.
			Close();
			var client = new TcpClient();
			_client = client;
			Task.Run(() => Run(client, host, port));
		}

		public void Close()
		{
			if (_client != null)
			{
				_client.Close();
				// SocketClosed runs at once, even when the client never finished connecting.
				Shut();
			}
		}

		private void Run(TcpClient client, string host, int port)
		{
			// Kept when Read returns 0, meaning the peer closed; any exception replaces it with
			// its message.
			string reason = "closed by peer";
			try
			{
				client.Connect(host, port);
				_events.Enqueue(Tuple.Create<TcpClient, object>(client, null));
				var stream = client.GetStream();
				var buf = new byte[4096];
				int n;
				while ((n = stream.Read(buf, 0, buf.Length)) > 0)
				{
					// Copied because buf is reused by the next Read.
					_events.Enqueue(Tuple.Create<TcpClient, object>(client, buf.AsSpan(0, n).ToArray()));
				}
			}
			catch (Exception e)
			{
				reason = e.Message;
			}
			_events.Enqueue(Tuple.Create<TcpClient, object>(client, reason));
		}

		private void Shut()
		{
			_client = null;
			_stream = null;
			_recvLen = 0;
			status = KSocketStatus.DISCONNECTTED;
			SocketClosed();
		}

		public virtual void LoopUpdate()
		{
			Tuple<TcpClient, object> e;
			while (_events.TryDequeue(out e))
			{
				if (e.Item1 != _client)
				{
					continue;
				}
				if (e.Item2 == null)
				{
					_stream = _client.GetStream();
					_peerTime = DateTime.UtcNow;
					status = KSocketStatus.CONNECTTED;
					SocketConnectted();
				}
				else if (e.Item2 is byte[] data)
				{
					Receive(data);
				}
				else
				{
					KDebug.Log("socket closed: " + e.Item2);
					_client.Close();
					Shut();
				}
			}
			if (IsConnected && (DateTime.UtcNow - _peerTime).TotalSeconds >= peerInterval)
			{
				SendPeer();
			}
		}

		private void Receive(byte[] data)
		{
			if (_recvLen + data.Length > _recvBuf.Length)
			{
				// Example: a 4096-byte buffer holding 4000 bytes that receives 200 more grows to
				// 8192.
				Array.Resize(ref _recvBuf, Math.Max(_recvBuf.Length * 2, _recvLen + data.Length));
			}
			Buffer.BlockCopy(data, 0, _recvBuf, _recvLen, data.Length);
			_recvLen += data.Length;

			int pos = 0;
			TcpClient client = _client;
			int len;
			// Stops when the header is incomplete (0) or the frame is longer than what is
			// buffered; the rest waits for more data.
			while ((len = _packMgr.GetFrameLength(_recvBuf, pos, _recvLen - pos)) > 0 && len <= _recvLen - pos)
			{
				KDebug.Log("recv: " + DebugLogRecv(_recvBuf, pos, len));
				T pack = _packMgr.Decode(_recvBuf, pos, len);
				pos += len;
				ProcessPack(pack);
				// ProcessPack may close or reconnect; a close has then reset _recvLen, so leftover
				// bytes must not be moved back.
				if (client != _client)
				{
					return;
				}
			}
			// Example: with 100 bytes buffered and 60 consumed, the last 40 move to the front and
			// _recvLen becomes 40.
			Buffer.BlockCopy(_recvBuf, pos, _recvBuf, 0, _recvLen - pos);
			_recvLen -= pos;
		}

		public void Send(T pack)
		{
			if (!IsConnected)
			{
				return;
			}
			byte[] data = _packMgr.Encode(pack);
			KDebug.Log("send: " + DebugLogSend(data));
			try
			{
				// The write blocks the calling thread; a failed write closes the connection.
				_stream.Write(data, 0, data.Length);
			}
			catch (Exception e)
			{
				KDebug.Log("socket send failed: " + e.Message);
				Close();
			}
		}

		protected void SendActionToHander(string action, object data)
		{
			if (actionHandler != null)
			{
				actionHandler.handleAction(action, data, this);
			}
		}

		protected virtual void SocketConnectted()
		{
		}

		protected virtual void SocketClosed()
		{
		}

		// keepalive, every peerInterval seconds while connected
		protected virtual void SendPeer()
		{
			// An override that skips base leaves _peerTime old, so SendPeer then runs on every
			// LoopUpdate.
			_peerTime = DateTime.UtcNow;
		}

		protected abstract void ProcessPack(T pack);

		protected virtual string DebugLogSend(byte[] data)
		{
			return data.Length + " bytes";
		}

		protected virtual string DebugLogRecv(byte[] data, int index, int length)
		{
			return length + " bytes";
		}
	}
}
