/*
 * Defines the chat packet types and the JSON content classes, and ChatPackMgr turns packs into
 * frames and back. Encode sends the serialized content when a pack has one, and the raw data
 * otherwise. Decode reads the type and keeps the payload text in data. When that text starts with
 * a brace, Decode also tries to parse it as a CBaseContent into recvContent. CacheSend2Recv fills
 * recvContent from the sent content, stamped with the given user and the current time.
 */
using System;
using System.Buffers.Binary;
using System.Text;
using Newtonsoft.Json;
using PrivetorLab.Util;

namespace PrivetorLab.Net
{
	// chat frame: int32 LE total length (header included), int32 LE type, UTF-8 payload (JSON or raw text)
	public static class CPacketType
	{
		public const int ACCOUNT_LOGIN = 1;
		public const int ACCOUNT_INFO_UPDATE = 2;
		public const int CHAT_SEND_MESSAGE = 3;
		public const int CHAT_RECEIVE_MESSAGE = 4;
		public const int CHAT_SEND_REQUEST = 5;
		public const int CHAT_INVALID_CHARACTER = 6;
		public const int CHAT_PEER = 7;
	}

	public class CUserInfo
	{
		public string userId;
	}

	public class LoginData
	{
		public string groups;
		public CUserInfo userInfo;

		public string ToJsonString()
		{
			return JsonConvert.SerializeObject(this);
		}
	}

	public class CBaseContent
	{
		public string msg;
		public string group;
		public long ts;
		public CUserInfo userInfo;

		public CBaseContent Clone()
		{
			return (CBaseContent)MemberwiseClone();
		}
	}

	public class CSendContent : CBaseContent
	{
	}

	public class CSendWhisperContent : CBaseContent
	{
		public string targetId;
		public string targetName;
	}

	public class CBasePack
	{
		public int type { get; set; }
		// the raw payload (string-built and received packs)
		public string data;
		// what I send; null for received packs
		public CBaseContent content;
		// what was received, or for a sent pack the copy CacheSend2Recv makes
		public CBaseContent recvContent;

		public CBasePack(string data)
		{
			this.data = data;
		}

		public CBasePack(CBaseContent content)
		{
			this.content = content;
		}

		public void CacheSend2Recv(CUserInfo userInfo)
		{
			// MemberwiseClone keeps the runtime type, so a whisper's target fields carry over. The
			// copy is shallow, so the two assignments that follow leave content itself untouched.
			recvContent = content.Clone();
			recvContent.userInfo = userInfo;
			recvContent.ts = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}
	}

	public class ChatPackMgr : KPackMgr<CBasePack>
	{
		/// <summary>
		/// Ignore leaves out null fields and zero numbers, so an unset ts (0) or targetId is not
		/// sent.
		/// </summary>
		private static readonly JsonSerializerSettings sendSettings = new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore };

		public override byte[] Encode(CBasePack pack)
		{
			string text = pack.content != null ? JsonConvert.SerializeObject(pack.content, sendSettings) : (pack.data ?? string.Empty);
			byte[] payload = Encoding.UTF8.GetBytes(text);
			byte[] frame = new byte[8 + payload.Length];
			// The length counts the 8 header bytes: a 5-byte payload gives 13.
			BinaryPrimitives.WriteInt32LittleEndian(frame, frame.Length);
			BinaryPrimitives.WriteInt32LittleEndian(frame.AsSpan(4), pack.type);
			payload.CopyTo(frame, 8);
			return frame;
		}

		public override int GetFrameLength(byte[] data, int index, int count)
		{
			// Returns 0 while fewer than 8 bytes are in. Otherwise it returns the total length
			// read from the frame's first int.
			return count < 8 ? 0 : Reader(data, index).ReadInt();
		}

		public override CBasePack Decode(byte[] data, int index, int length)
		{
			var reader = Reader(data, index);
			// This skips the length field. The payload size is length - 8, used below.
			reader.ReadInt();
			int type = reader.ReadInt();
			var pack = new CBasePack(reader.ReadString(length - 8));
			pack.type = type;
			if (pack.data.StartsWith("{"))
			{
				try
				{
					pack.recvContent = JsonConvert.DeserializeObject<CBaseContent>(pack.data);
				}
				catch (JsonException)
				{
					// not a content: the frame stays raw text in data
				}
			}
			return pack;
		}

		private static KByteStream Reader(byte[] data, int index)
		{
			var reader = new KByteStream(data);
			reader.Endian = Endian.LITTLE;
			reader.ReadSkip(index);
			return reader;
		}
	}
}
