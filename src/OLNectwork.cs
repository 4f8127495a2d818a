/*
 * Runs the live two-person presentation link on top of SocketClient. When the manager begins
 * loading, Init connects to the relay server, joins the room both sides share and exchanges
 * version strings. When loading ends, Check_Ready trades ready messages until both sides are
 * loaded. Outgoing data goes through the static Send, which frames it with a length, the room and
 * user IDs and a three-digit type. Incoming frames arrive on the socket's receive thread, are
 * filtered by room and passed to the static events by type. Any fatal error shows one dialog and,
 * once it is confirmed, asks the manager to close the link, which runs Close.
 */
using System.Collections;
using UnityEngine;

namespace VELNELIA.VALDEZO
{
    /// <summary>
    /// 基于局域网的连线讲盘
    /// </summary>
    [AddComponentMenu("")]
    public sealed class OLNectwork : MonoBehaviour
    {
        /// <summary>
        /// 调试信息头，方便调试用
        /// </summary>
        private const string debugHead = "Remote->";
        /// <summary>
        /// 进入房间命令
        /// </summary>
        private byte[] com_Enter;
        /// <summary>
        /// 退出房间命令
        /// </summary>
        private byte[] com_Quit;
        /// <summary>
        /// 本机是否已经准备好
        /// </summary>
        private bool m_IsReady;
        /// <summary>
        /// 远端是否已经准备好
        /// </summary>
        private bool m_RemoteIsReady;
        /// <summary>
        /// SOCKET客户端
        /// </summary>
        private SocketClient m_SocketClient;
        /// <summary>
        /// 是否建立了房间
        /// </summary>
        private bool m_IsDone;
        /// <summary>
        /// 是否已经出现错误提示消息了
        /// </summary>
        private bool m_ExceptionMsgActive;
        /// <summary>
        /// Version string received from the other side in a "998" message; it stays empty until one
        /// arrives, and Check_FrameworkVersion waits on exactly that.
        /// </summary>
        private string remoteVersion = string.Empty;

        /// <summary>
        /// 接收回调，BYTES
        /// </summary>
        public static event BytesCallback onReceiveBytes;
        /// <summary>
        /// 接收回调，STRUCT
        /// </summary>
        public static event BytesCallback onReceiveStruct;
        /// <summary>
        /// 接收回调，STRING
        /// </summary>
        public static event BytesCallback onReceiveString;
        /// <summary>
        /// 连线讲盘的状态回调
        /// </summary>
        public static event StringCallback remoteState;

        /// <summary>
        /// The consultant uses their own userID as the room, and every other user type, including
        /// any unlisted one through default, uses remoteUserID, so the two sides match when
        /// remoteUserID holds the consultant's ID. The result is padded to 10 characters with
        /// zeros, e.g. "123" becomes "0000000123", because the frame layout gives the room exactly
        /// 10 bytes.
        /// </summary>
        public string roomID
        {
            get
            {
                string id = string.Empty;
                switch (Manager.userType)
                {
                    default:
                    case UserType.GeneralUser:
                    case UserType.Visitor:
                        id = Manager.remoteUserID;
                        break;
                    case UserType.PropertyConsultant:
                        id = Manager.userID;
                        break;
                }
                return id.PadLeft(10, '0');
            }
        }

        /// <summary>
        /// Own ID padded with zeros to the 10 bytes the frame reserves for the sender.
        /// </summary>
        public string userID
        {
            get
            {
                return Manager.userID.PadLeft(10, '0');
            }
        }

        /// <summary>
        /// Last awakened instance; the static Send routes through it and does nothing while it is
        /// null.
        /// </summary>
        public static OLNectwork instance
        {
            get;
            private set;
        }

        /// <summary>
        /// Maps the public type to the three-digit code carried in each frame ("000" struct, "001"
        /// string, "002" bytes), while "998" and "999" are kept for the version and ready
        /// handshakes. Returns null for an unknown type, otherwise the running coroutine, which a
        /// caller can yield on to wait for the send to finish.
        /// </summary>
        public static Coroutine Send(OLNetworkSendType type, object data)
        {
            string strType = string.Empty;
            switch (type)
            {
                case OLNetworkSendType.Struct:
                    strType = "000";
                    break;
                case OLNetworkSendType.String:
                    strType = "001";
                    break;
                case OLNetworkSendType.Bytes:
                    strType = "002";
                    break;
                default:
                    UDebug.LogError(debugHead + "未识别的类型");
                    return null;
            }
            return UCoroutine.Start(Send_Coroutine(strType, data));
        }

        /// <summary>
        /// The instance check happens when the coroutine runs, not when Send is called.
        /// </summary>
        private static IEnumerator Send_Coroutine(string typeStr, object data)
        {
            if (instance == null)
                yield break;
            yield return UCoroutine.Start(instance.Internal_Send(typeStr, data));
        }

        /// <summary>
        /// Init only runs once the manager raises its begin-load event, so nothing connects before
        /// then.
        /// </summary>
        void Awake()
        {
            instance = this;
            Manager.beginLoadEvent += Init;
        }

        /// <summary>
        /// Also used by Close as the shared teardown. Clearing the static events drops every
        /// subscriber, so handlers have to subscribe again for a later session.
        /// </summary>
        void OnDestroy()
        {
            if (m_SocketClient != null && m_SocketClient.connected)
            {
                m_SocketClient.Close();
                m_SocketClient = null;
            }
            m_IsReady = false;
            m_IsDone = false;
            m_RemoteIsReady = false;
            onReceiveBytes = null;
            onReceiveStruct = null;
            onReceiveString = null;
            remoteState = null;
            instance = null;
            Manager.endLoadEvent -= Check_Ready;
            Manager.closeRemoteEvent -= Close;
        }

        IEnumerator Internal_Send(string type, object obj)
        {
            // With no live socket this shows the disconnect dialog (or, while one is already up,
            // nothing) and the frame below is never built.
            if (m_SocketClient == null || !m_SocketClient.connected)
            {
                yield return UCoroutine.Start(ExceptionMsg("连接已断开,请挂断.", CloseRemoteState.ExceptionHangUp));
                yield break;
            }

            // Null data or an unknown code leaves the payload empty, so a header-only frame is
            // still sent; "999" always goes out this way.
            byte[] bytes = new byte[0];
            switch (type)
            {
                case "000":
                    if (obj != null)
                        bytes = SocketTools.StructToBytes(obj);
                    break;
                case "001":
                    if (obj != null)
                        bytes = System.Text.Encoding.UTF8.GetBytes((string)obj);
                    break;
				case "002":
					if (obj != null)
						bytes = (byte[]) obj;
					break;
                case "998":
                    if (obj != null)
                        bytes = System.Text.Encoding.UTF8.GetBytes((string)obj);
					break;
				case "999":
					if (obj != null)
						bytes = System.Text.Encoding.UTF8.GetBytes((string)obj);
					break;
            }
            //000000-1004-roomID-userID-type-data
            int size = bytes.Length + 33 - 6;
            // Frame layout: 6-digit decimal length, "1004", 10-byte room, 10-byte user, 3-byte
            // type, then the payload, which makes 33 bytes before the payload. The length counts
            // everything after its own 6 digits, so a 5-byte string gives 5 + 33 - 6 = 32, written
            // "000032". The layout only lines up when both IDs are exactly 10 characters after
            // padding.
            byte[] head = System.Text.Encoding.UTF8.GetBytes(size.ToString().PadLeft(6, '0') + "1004" + roomID + userID + type);
            byte[] data = new byte[bytes.Length + 33];
            System.Array.Copy(head, 0, data, 0, head.Length);
            System.Array.Copy(bytes, 0, data, head.Length, bytes.Length);

            //发送数据
            SocketState state = m_SocketClient.Send(data);
            // SocketClient.Send returns at once and its state is filled in later by the send
            // callback or a 5-second timeout, so it is polled once per frame.
            while (!state.isDone)
                yield return new WaitForEndOfFrame();
            if (!string.IsNullOrEmpty(state.error))
            {
                UDebug.LogError(debugHead + "发送消息出错:" + state.error);
                yield return UCoroutine.Start(ExceptionMsg("连接异常，请挂断后重试.", CloseRemoteState.ExceptionHangUp));
                yield break;
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        IEnumerator Init()
        {
            // Nothing is set up in the offline start mode, so no end-load or close handlers are
            // registered either.
            if (Manager.startMode != StartMode.Remote)
                yield break;
            Loom.Init();
            // Check_Ready is hooked only here, after remote mode is confirmed, and runs when
            // loading finishes.
            Manager.endLoadEvent += Check_Ready;
            Manager.closeRemoteEvent += Close;

            if (remoteState != null)
                remoteState("启动讲盘功能");
            // Join command: "000024" is the length of what follows, "1002" (4) plus room (10) plus
            // user (10) = 24. The quit command has the same layout with "1003".
            com_Enter = System.Text.Encoding.UTF8.GetBytes("0000241002" + roomID + userID);
            com_Quit = System.Text.Encoding.UTF8.GetBytes("0000241003" + roomID + userID);
            UDebug.Log(debugHead + "开启讲盘模式");

            //建立SOCKET连接
            if (m_SocketClient == null)
            {
                // remoteServer is read as "host" or "host,port"; the port stays 7891 when it is
                // absent or cannot be parsed.
                string[] strs = Manager.remoteServer.Split(',');
                string ip = strs[0];
                int port = 7891;
                try
                {
                    if (strs.Length == 2)
                        port = int.Parse(strs[1]);
                }
                catch
                {
                    UDebug.LogError(debugHead + "解析讲盘端口时出错");
                }
                m_SocketClient = new SocketClient(ip, port, Socket_Receive);
                // Dropping the reference on close lets Internal_Send see the link as gone and show
                // the disconnect dialog.
                m_SocketClient.onClose += () =>
                  {
                      m_SocketClient = null;
                  };
            }

            SocketState state = m_SocketClient.Connect();
            while (!state.isDone)
                yield return new WaitForEndOfFrame();
            // A failure waits on ExceptionMsg, which never ends, so the join below is not reached.
            if (!string.IsNullOrEmpty(state.error))
            {
                UDebug.LogError(debugHead + "连接服务器出错:" + state.error);
                yield return UCoroutine.Start(ExceptionMsg("连接服务器出错，请重新尝试", CloseRemoteState.ExceptionHangUp));
            }
            UDebug.Log(debugHead + "连接服务器成功");

            //加入房间
            state = m_SocketClient.Send(com_Enter);
            while (!state.isDone)
                yield return new WaitForEndOfFrame();
            if (!string.IsNullOrEmpty(state.error))
            {
                UDebug.LogError(debugHead + "进入房间出错:" + state.error);
                yield return UCoroutine.Start(ExceptionMsg("连接服务器出错，请重新尝试", CloseRemoteState.ExceptionHangUp));

            }
            if (remoteState != null)
                remoteState("连接服务器成功,等待对方连接中...");
            // The version check runs before the wait for the server's join acknowledgement
            // (m_IsDone, set in Sever_Back_Success).
            yield return UCoroutine.Start(Check_FrameworkVersion());
            while (!m_IsDone)
                yield return new WaitForEndOfFrame();
            if (remoteState != null)
                remoteState("加载电子沙盘中，请耐心等待...");
        }

        /// <summary>
        /// 处理异常消息
        /// </summary>
        IEnumerator ExceptionMsg(string message, CloseRemoteState state)
        {
            // Only the first call shows a dialog, and later calls end at once. After the dialog
            // the loop never ends, so any caller that yields on this coroutine stops there for
            // good, halting whatever flow raised the error. Only an OK answer closes the link.
            if (m_ExceptionMsgActive)
                yield break;
            m_ExceptionMsgActive = true;
            Manager.DisplayDialog(message, "确定", string.Empty);
            while (Manager.dialogState == DialogState.Wait)
                yield return new WaitForEndOfFrame();
            if (Manager.dialogState == DialogState.OK)
                Manager.CloseRemote(state);
            while (true)
                yield return new WaitForEndOfFrame();
        }

        IEnumerator Check_FrameworkVersion()
        {
            float t = 0;
            // Polls every 0.5 s, and t grows by 0.5 per pass, so it passes 15 on the 31st pass,
            // about 15 seconds in. Only the consultant sends its version on each pass; the other
            // side answers from Server_Msg when a version arrives.
            while (string.IsNullOrEmpty(remoteVersion))
            {
                t += 0.5f;
                if (t > 15)
                    yield return UCoroutine.Start(ExceptionMsg("连接超时，请重新尝试.", CloseRemoteState.ExceptionRemoteHangUp));
                if (Manager.userType == UserType.PropertyConsultant)
                    UCoroutine.Start(Internal_Send("998", Config.currentFrameworkVersion));
                yield return new WaitForSeconds(0.5f);
            }

            // Both sides compare against the fixed string "2.1". If the local frameworkVersion is
            // also not "2.1", the local side is told to upgrade; otherwise the other side is.
            if (remoteVersion != Config.currentFrameworkVersion)
            {
                if (Config.currentFrameworkVersion != Manager.frameworkVersion)
                    yield return UCoroutine.Start(ExceptionMsg("版本过低，请升级后重新尝试.", CloseRemoteState.ExceptionRemoteHangUp));
                else
                    yield return UCoroutine.Start(ExceptionMsg("对方版本过低，请提醒对方升级后重新尝试.", CloseRemoteState.ExceptionRemoteHangUp));
            }
        }

        IEnumerator Check_Ready()
        {
            if (remoteState != null)
                remoteState("等待对方加载电子沙盘...");
            // Setting m_IsReady first lets Server_Msg answer the consultant's "999" from this
            // point on.
            m_IsReady = true;
            int sendMsg = 0;
            while (!m_RemoteIsReady)
            {
                if (remoteState != null)
                    remoteState("等待对方加载电子沙盘...");
                // With a 1-second wait per pass, this times out after about 41 seconds.
                if (sendMsg > 40)
                    yield return UCoroutine.Start(ExceptionMsg("等待超时,请挂重新尝试.", CloseRemoteState.ExceptionRemoteHangUp));
                // Only the consultant keeps sending "999" every second. If one arrives before the
                // other side has loaded, that side marks the consultant ready but does not reply;
                // the first one after it loads gets a reply, which ends the consultant's wait.
                if (Manager.userType == UserType.PropertyConsultant)
                    UCoroutine.Start(Internal_Send("999", null));
                yield return new WaitForSeconds(1);
                sendMsg++;
            }
            if (remoteState != null)
                remoteState("开始讲盘");
            UDebug.Log(debugHead + "讲盘已准备就绪，可以开始讲盘");
        }

        /// <summary>
        /// 当接收到信息的时候
        /// </summary>
        void Socket_Receive(byte[] data)
        {
            // Called on SocketClient's receive thread with the 6-digit length already stripped, so
            // data starts with a 4-character command. Everything reached from here, including the
            // public receive events, runs off the main thread, and Unity work is handed over
            // through Loom.RunOnUnity.
            if (data == null || data.Length < 4)
            {
                UDebug.Log(debugHead + "报文长度不足");
                return;
            }
            byte[] head = new byte[4];
            byte[] info = new byte[data.Length - 4];
            System.Array.Copy(data, 0, head, 0, 4);
            System.Array.Copy(data, 4, info, 0, info.Length);
            string strHead = System.Text.Encoding.UTF8.GetString(head);
            switch (strHead)
            {
                case "9000": //成功反馈
                    Sever_Back_Success(info);
                    break;
                case "9001": //失败反馈
                    Server_Back_Failed(info);
                    break;
                case "1004": //服务器TO客户端
                    Server_Msg(info);
                    break;
                case "1006": //对方掉线
                    UDebug.LogWarning(debugHead + "对方断开");
                    break;
                default: //如果报文头找不到    
                    UDebug.Log(debugHead + string.Format("未定义的报文头[{0}]", strHead));
                    break;
            }
        }

        /// <summary>
        /// 服务器反馈正确指令
        /// </summary>
        private void Sever_Back_Success(byte[] data)
        {
            // The first 4 bytes of the body name the command being acknowledged.
            if (data.Length < 4)
            {
                UDebug.Log(debugHead + "报文长度不足");
                return;
            }
            byte[] operateHead = new byte[4];
            System.Array.Copy(data, 0, operateHead, 0, 4);
            string strOperate = System.Text.Encoding.UTF8.GetString(operateHead);
            switch (strOperate)
            {
                case "1001": //创建房间
                    UDebug.Log(debugHead + "创建房间成功");
                    // A successful create or join marks the room as joined, which releases the
                    // wait at the end of Init.
                    m_IsDone = true;
                    break;
                case "1002": //加入房间
                    UDebug.Log(debugHead + "进入房间成功");
                    m_IsDone = true;
                    break;
                case "1003": //退出房间
                    UDebug.Log(debugHead + "退出房间成功");
                    break;
                default: //默认错误代码
                    UDebug.Log(debugHead + "未定义的报文操作成功[" + strOperate + "]");
                    break;
            }
        }

        /// <summary>
        /// 服务器反馈错误指令
        /// </summary>
        private void Server_Back_Failed(byte[] data)
        {
            if (data.Length < 4)
            {
                UDebug.Log(debugHead + "报文长度不足");
                return;
            }
            byte[] operateHead = new byte[4];
            System.Array.Copy(data, 0, operateHead, 0, 4);
            string strOperate = System.Text.Encoding.UTF8.GetString(operateHead);
            switch (strOperate)
            {
                case "1001": //创建房间
                    UDebug.Log(debugHead + "创建房间失败");
                    // A failed create or join resends the join command without waiting on its
                    // state.
                    m_SocketClient.Send(com_Enter);
                    break;
                case "1002": //加入房间
                    UDebug.Log(debugHead + "进入房间失败");
                    m_SocketClient.Send(com_Enter);
                    break;
                    //tips:不太可能有这个情况
                case "1003": //退出房间
                    UDebug.Log(debugHead + "退出房间失败");
                    break;
                default: //默认错误代码
                    UDebug.Log(debugHead + "未定义的报文操作失败[" + strOperate + "]");
                    break;
            }
        }

        /// <summary>
        /// 服务器消息
        /// </summary>
        private void Server_Msg(byte[] data)
        {
            // Body layout: 10-byte room, 10-byte sender, 3-byte type, then the payload, so 23
            // bytes is the minimum. Frames addressed to any other room are dropped.
            if (data.Length < 23)
            {
                UDebug.Log(debugHead + "报文长度不足");
                return;
            }
            byte[] roomByte = new byte[10];
            byte[] sourceByte = new byte[10];
            byte[] info = new byte[data.Length - 20];
            System.Array.Copy(data, 0, roomByte, 0, 10);
            System.Array.Copy(data, 10, sourceByte, 0, 10);
            System.Array.Copy(data, 20, info, 0, info.Length);
            string strRoomID = System.Text.Encoding.UTF8.GetString(roomByte);
            if (strRoomID != roomID)
            {
                UDebug.Log(debugHead + "未知房间id的消息");
                return;
            }
            byte[] type = new byte[3];
            byte[] mes = new byte[info.Length - 3];
            System.Array.Copy(info, 0, type, 0, 3);
            System.Array.Copy(info, 3, mes, 0, mes.Length);
            string strType = System.Text.Encoding.UTF8.GetString(type);
            switch (strType)
            {
                // Each payload goes unconverted to the event for its type, still on the receive
                // thread.
                case "000":
                    if (onReceiveStruct != null)
                        onReceiveStruct(mes);
                    break;
                case "001":
                    if (onReceiveString != null)
                        onReceiveString(mes);
                    break;
                case "002":
                    if (onReceiveBytes != null)
                        onReceiveBytes(mes);
                    break;
                case "998":
                    try
                    {
                        // Storing the version ends the wait in Check_FrameworkVersion. The
                        // non-consultant replies with its own version on the main thread, once for
                        // each "998" received.
                        remoteVersion = System.Text.Encoding.UTF8.GetString(mes);
                        Loom.RunOnUnity(() =>
                        {
                            if (Manager.userType != UserType.PropertyConsultant)
                                UCoroutine.Start(Internal_Send("998", Config.currentFrameworkVersion));
                        });
                    }
                    catch
                    {
                        UDebug.Log(debugHead + "对方版本错误");
                        Loom.RunOnUnity(() =>
                        {
                            Manager.CloseRemote(CloseRemoteState.ExceptionHangUp);
                        });
                    }
                    break;
                case "999":
                    // Ends the wait in Check_Ready, which describes when a reply is sent.
                    m_RemoteIsReady = true;
                    Loom.RunOnUnity(() =>
                    {
                        if (m_IsReady && Manager.userType != UserType.PropertyConsultant)
                            UCoroutine.Start(Internal_Send("999", null));
                    });
                    break;
            }
        }

		/// <summary>
		/// Registered on the manager's close event in Init. Sends the quit command and waits for it
		/// to finish, then tears down through OnDestroy, which also unregisters this handler.
		/// </summary>
		IEnumerator Close(CloseRemoteState state)
        {
			if (m_SocketClient != null)
            {
                SocketState socketState = m_SocketClient.Send(com_Quit);
                while (!socketState.isDone)
                    yield return new WaitForEndOfFrame();
			}
            OnDestroy();
            yield return new WaitForEndOfFrame();
        }
    }
}
