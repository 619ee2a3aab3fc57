/*
 * Manages a chat connection over KSocket by tracking login state, sending login or info-update
 * packets built from a JSON login string, and caching sent and received chat packets in per-group
 * KChatChanel queues. Setting LoginString decodes the JSON, rebuilds the group channel map and
 * raises a change flag. AutoUpdateLoginString acts on that flag on connect and on each LoopUpdate
 * while connected. Outgoing messages pass through Send, which can cache them in a channel's send
 * queue. Incoming ones arrive in ProcessPack and go to the receive queue of the channel picked by
 * their group or by the whisper key.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using PrivetorLab.Net;
using PrivetorLab.Core;
using PrivetorLab.Util;
using RENNOTO;

//==============================================================================
/** @brief ソケット実装：cs -> sv を管理
*/
public class ChatSocket : KSocket<CBasePack>
{
	#region variable & const
		/// <summary>
		/// Queue indices inside each KChatChanel, which ReGenChDic builds with two queues;
		/// CachePack reads the pack's content for Q_SEND and its recvContent for Q_RECV.
		/// </summary>
		private const int Q_SEND = 0;
		private const int Q_RECV = 1;
		/// <summary>
		/// Channel key for whisper traffic; ReGenChDic always adds it, so once a login string is
		/// decoded a whisper channel exists.
		/// </summary>
		public const string WHISPER_GROUP = "NULL";

		/// <summary>
		/// Maps a group id to its channel; ReGenChDic replaces the whole map.
		/// </summary>
		private Dictionary<string, KChatChanel> chDic;

		protected LoginData loginData;
		
		protected string _loginString;		// ログインパスワードは別に保存しておく。
		/// <summary>
		/// Set when the login string changes or the socket closes, and cleared when
		/// AutoUpdateLoginString sends; this is what makes a reconnect send the login again.
		/// </summary>
		protected bool _loginStringChanged;

		protected List<string> _ignoreUserList;
	#endregion


	#region create & reset
		public ChatSocket() : base()
		{
			chDic = new Dictionary<string, KChatChanel>();
			_packMgr = new ChatPackMgr();
			IsLogIn = false;
			IgnoreUserList = new List<string>();
		}
	#endregion


	#region get & set
		/// <summary>
		/// Becomes true only on the server's ACCOUNT_LOGIN reply; SocketClosed resets it.
		/// </summary>
		public bool IsLogIn
		{
			protected set;
			get;
		}

		protected override void SocketConnectted()
		{
			base.SocketConnectted();
			KDebug.Log("socket connected...");
			AutoUpdateLoginString();
		}
		
		protected override  void SocketClosed()
		{
			base.SocketClosed();
			// Forces a fresh login on the next connection, because AutoUpdateLoginString sends
			// ACCOUNT_LOGIN while IsLogIn is false.
			_loginStringChanged = true;
			IsLogIn = false;
		}

		//----------------------------------------------

		public override void LoopUpdate()
		{
			base.LoopUpdate();
			AutoUpdateLoginString();
		}

		/// <summary>
		/// Login replies set IsLogIn, the four chat types are cached in their channel's receive
		/// queue, and CHAT_PEER replies are ignored.
		/// </summary>
		protected override void ProcessPack(CBasePack pack)
		{
			switch(pack.type)
			{
			case CPacketType.ACCOUNT_LOGIN:
				KDebug.Log("Chat Socket Login Success");
				IsLogIn = true;
				break;

			case CPacketType.ACCOUNT_INFO_UPDATE: {
				}
				break;

			case CPacketType.CHAT_INVALID_CHARACTER:
			case CPacketType.CHAT_RECEIVE_MESSAGE:
				CachePack(pack, Q_RECV);
				break;

			case CPacketType.CHAT_SEND_MESSAGE:
				CachePack(pack, Q_RECV);
				break;

			case CPacketType.CHAT_SEND_REQUEST: {
					CachePack(pack, Q_RECV);
				}
				break;

			case CPacketType.CHAT_PEER:								// いらなそう
				break;
			}
		}

		protected void ReGenChDic(string keys)
		{
			// Example: "a,b" becomes "a,b,NULL", giving channels a, b and the whisper channel; a
			// null or empty list still yields the whisper channel, and its empty entry is skipped
			// below.
			keys += ",NULL";
			string[] aKeys = keys.Split(',');
			Dictionary<string, KChatChanel> newDic = new Dictionary<string, KChatChanel>();

			KChatChanel ch;
			foreach(var key in aKeys) {
				if (string.IsNullOrEmpty(key)) {
					continue;
				}
				// Existing channels are reused so their queued packets survive a rebuild; groups
				// no longer listed lose their channel.
				if (!chDic.TryGetValue(key,out ch)) {
					ch = new KChatChanel(2);
				}
				newDic[key] = ch;
			}
			chDic = newDic;
			// The handler gets the raw split array, including "NULL" and any empty entries.
			SendActionToHander("ac_groups",aKeys);
		}

		protected void CachePack(CBasePack pack, int queueId = Q_SEND)
		{
			string key = null;
			CBaseContent content = null;
			switch(queueId)
			{
			case Q_SEND: 
				content = pack.content;
				break;
			case Q_RECV:
				content = pack.recvContent;
				break;
			}
			if (content == null)
				return;

			// Other packet types get no key and are not cached.
			switch(pack.type)
			{
			case CPacketType.CHAT_SEND_MESSAGE:
			case CPacketType.CHAT_RECEIVE_MESSAGE:
				key = content.group;
				break;

			case CPacketType.CHAT_SEND_REQUEST:
			case CPacketType.CHAT_INVALID_CHARACTER:
				key = ChatSocket.WHISPER_GROUP;
				break;
			}

			if (key == null)
			{
				return;
			}

			// sendの場合は、content内にuidが入っていないので。
			if (queueId == Q_SEND)
			{
				// Dereferences loginData, so a sent pack can only be cached after a login string
				// has been decoded.
				pack.CacheSend2Recv(loginData.userInfo);
			}

			KChatChanel ch;
			// Packs whose group has no channel are dropped silently.
			if (chDic.TryGetValue(key,out ch))
				ch.Push(pack, queueId);
		}


		//-----------------------------------------
		protected override string DebugLogSend(byte[] data)
		{
			var reader = new KByteStream(data);
			reader.Endian = Endian.LITTLE;

			var sb = new System.Text.StringBuilder();
			// Two header ints, then the rest as a string.
			sb.Append(reader.ReadInt());sb.Append(" , ");
			sb.Append(reader.ReadInt());sb.Append(" , ");
			sb.Append(reader.ReadString(-1));
			return sb.ToString();
		}
		
		protected override string DebugLogRecv(byte[] data, int index, int length)
		{
			var reader = new KByteStream(data);
			reader.Endian = Endian.LITTLE;
			reader.ReadSkip(index);
			
			var sb = new System.Text.StringBuilder();
			sb.Append(reader.ReadInt());sb.Append(" , ");
			sb.Append(reader.ReadInt());sb.Append(" , ");
			// Subtracts the 8 bytes of the two header ints; for example, length 20 leaves a
			// 12-byte string.
			sb.Append(reader.ReadString(length - 8));
			return sb.ToString();
		}
	#endregion


	#region login
		public string LoginString 
		{
			protected get {
				return _loginString;
			}
			set
			{
				// Null, empty or unchanged values are ignored, so assigning the same login again
				// does not resend it.
				if (_loginString != value && !string.IsNullOrEmpty(value))
				{
					_loginStringChanged = true;
					_loginString = value;
					DecodeLoginStr(value);
				}
			}
		}
	
		protected void DecodeLoginStr(string str)
		{
			// groups is the comma-separated list that ReGenChDic splits into channels.
			loginData = JsonFx.Json.JsonReader.Deserialize<LoginData>(str);
			ReGenChDic(loginData.groups);
			KDebug.Log("DecodeLoginStr:{0}",loginData.ToJsonString());
		}
		

		/** @brief ログイン認証用文字列の自動更新*/
		protected void AutoUpdateLoginString()
		{
			// Because this also runs from SocketConnectted, a LoginString set while disconnected
			// is sent once the connection is up.
			if (_loginStringChanged && status == KSocketStatus.CONNECTTED)
			{
				_loginStringChanged = false;
				KDebug.Log( "..... Send Login/Update Info");
				
				// The first send after a connect is a login; later changes on a logged-in socket
				// go out as ACCOUNT_INFO_UPDATE.
				if (!IsLogIn) {
					SendLoginString();
				}
				else {
					SendInfoUpdate();
				}
			}
		}
	#endregion


	#region send cmd
		public void SendGroupMsg(string msg, string groupId, bool cache = true)
		{
			CSendContent content = new CSendContent();
			content.msg = msg;
			content.group = groupId;
			Send(CPacketType.CHAT_SEND_MESSAGE, content, cache);
		}

		public void SendMsgToUser(string msg, string targetId, string targetName = null, bool cache = true)
		{
			CSendWhisperContent content = new CSendWhisperContent();
			content.msg = msg;
			content.targetId = targetId;
			content.targetName = targetName;
			Send(CPacketType.CHAT_SEND_REQUEST, content, cache);
		}

		

		public CBasePack PopMsg(string groupId = null)
		{
			// A null group id selects the whisper channel; an unknown group returns null.
			if (groupId == null) {
				groupId = ChatSocket.WHISPER_GROUP;
			}
			KChatChanel.UID = loginData?.userInfo.userId;	// the filter drops this socket's own echo
			KChatChanel ch;
			if (chDic.TryGetValue(groupId,out ch))
				return ch.Pop(Q_SEND,true);
			return null;
		}


		//-------------------------------------------
		/** @brief サーバーにログイン認証文字列を送り込む*/
		protected void SendLoginString()
		{
			Send(CPacketType.ACCOUNT_LOGIN, LoginString);
		}

		protected void SendInfoUpdate()
		{
			Send(CPacketType.ACCOUNT_INFO_UPDATE, LoginString);
		}

		protected void Send(int type, string content)
		{
			var pack = new CBasePack(content);
			pack.type = type;
			Send(pack);
		}

		protected void Send(int type, CBaseContent content, bool cache)
		{
			var pack = new CBasePack(content);
			pack.type = type;
			Send(pack, cache);
		}


		/** @brief パケットの送信 */
		protected void Send(CBasePack pack, bool cache = true)
		{
			// Drops a second login while already logged in.
			if (IsLogIn && pack.type == CPacketType.ACCOUNT_LOGIN) {
				return;
			}

			// When not connected, the handler is told DISCONNECTTED and the pack is discarded, not
			// queued.
			if (!IsConnected) {
				SendActionToHander("socket_status_changed", KSocketStatus.DISCONNECTTED);
				return;
			}
			
			// Cached under the default Q_SEND queue before it is sent.
			if (cache) {
				CachePack(pack);
			}
			base.Send(pack);
		}

		/** @brief このソケットへpeerを送る */
		protected override void SendPeer()
		{
			base.SendPeer();
			var pack = new CBasePack("...---...");
			pack.type = CPacketType.CHAT_PEER;
			// Keep-alive packet, sent uncached so it never enters a chat channel.
			Send(pack, false);
		}
	#endregion


	#region ignore user
		public List<string> IgnoreUserList
		{
			protected set {
				_ignoreUserList = value;
			}
			get {
				return _ignoreUserList;
			}
		}

		public void AddIgnoreUser(List<string> list)
		{
			foreach (var s in list) {
				AddIgnoreUser(s);
			}
		}

		public void AddIgnoreUser(string uid)
		{
			// The Contains check keeps entries unique, so Remove clears an id completely.
			if (!IgnoreUserList.Contains(uid)) {
				IgnoreUserList.Add(uid);
			}
		}

		public void RemoveIgnoreUser(string uid)
		{
			if (IgnoreUserList.Contains(uid)) {
				IgnoreUserList.Remove(uid);
			}
		}
		
		public bool ContainIgnoreUser(string uid)
		{
			return IgnoreUserList.Contains(uid);
		}

		public void RemoveAllIgnore()
		{
			IgnoreUserList.Clear();
		}
	#endregion
}
//==============================================================================
/** @brief チャット用チャンネル
*/
public class KChatChanel : KChannel<CBasePack>
{
	protected Dictionary<int, long> tsDic = new Dictionary<int, long>();

	public KChatChanel(int queueNumber = 1) : base(queueNumber) 
	{ 

	}

	/// <summary>
	/// PopMsg sets this before each pop so the user check below matches the logged-in user.
	/// </summary>
	public static string UID = string.Empty;

	protected override bool isValidData(CBasePack t, int idx)
	{
		long ts = 0;
		// With no entry for idx, ts stays 0.
		tsDic.TryGetValue(idx,out ts);

		var recvContent = t.recvContent;
		if (recvContent == null) {
			return false;
		}
		// Packs that carry send content skip the timestamp and user checks.
		if (t.content != null) {
			return true;
		}


		// data block
		if (recvContent.ts < ts || recvContent.userInfo == null || recvContent.userInfo.userId == UID) {
			return false;
		}

		return true;
	}
}
