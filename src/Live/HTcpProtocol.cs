/*
 * Keeps one TCP client connection and cuts the incoming stream into fixed-length packets. Connect
 * starts an asynchronous connect and a watchdog thread that closes the socket after 3 s. On
 * failure OnConnectResult retries every 2 s; on success it sends the optional operation-room
 * command and starts the receive loop and a heartbeat timer. OnReceive assembles reads into
 * StanLength-byte packets, learning that length from a 6-character text header when it is 0. Each
 * packet goes to ReceiveUnity on the Unity thread or to ReceQueueData, and short status reads go
 * to Feedback. CloseSocket(true) ends the retry loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using VELNELIA.VALDEZO;

namespace VELNELIA.VALDEZO.Live
{
    /// <summary>
    /// Singleton: the private constructor and static readonly instance make GetInstance the only
    /// way in, so all callers share one socket, receive buffer and queue.
    /// </summary>
    public sealed class HTcpProtocol
    {
        private HTcpProtocol() { }

        private static readonly HTcpProtocol instance = new HTcpProtocol();

        public static HTcpProtocol GetInstance()
        {
            return instance;
        }

        //在Unity主线程上以收到数据的副本调用
        static void DoOnUnityThread(Action<byte[]> action, byte[] bytes)
        {
            // The copy is needed because receBytes is reused by the next BeginReceive, which can
            // overwrite it before the main thread runs the action.
            var copy = (byte[])bytes.Clone();
            Loom.RunOnUnity(() => action(copy));
        }

        private Socket mSocket;                 //对象持有的Socket

        private string printHead = "信息->";    //调试消息：头部统一信息

        /// <summary>
        /// Written only by CloseSocket; when true, a failed connect is not retried and a failed
        /// EndReceive does not report networkBroken.
        /// </summary>
        private bool exitMarker = false;        //是否主动退出

        /// <summary>
        /// Passed to Feedback, together with its length, when OnReceive sees the connection drop.
        /// </summary>
        private byte[] networkBroken = Encoding.UTF8.GetBytes("10091000");

        /// <summary>
        /// Resolved once, on the first Connect, to the host's first IPv4 address; reconnects reuse
        /// it.
        /// </summary>
        private IPEndPoint tcpEndPoint;         //会话端点

        private Timer timer;                    //计时器

        /// <summary>
        /// Updated in OnSend after each completed send and compared in SendHeartPkt; until a send
        /// completes it holds DateTime's default value, so the first heartbeat tick sees a large
        /// gap.
        /// </summary>
        private DateTime lastSendTime;          //最近包的发送时间
                                                /// <summary>
                                                /// 网络状态，枚举
                                                /// </summary>
        public enum State
        {
            NotConnected,
            Connecting,
            Connected,
        };

        public State stage = State.NotConnected;     //属性，连接中、已连接、未连接

        private byte[] operationRoomCom;                    //操作室指令，初步设计为可配置.主要用于触发计时(保证各端的时间戳整体同步)

        private byte[] reconnectCom;            //重连指令，服务器断开重连后发送此消息更新；

        private byte[] heartbeat;                    //心跳包消息，空闲超过3秒时发送一个小数据包

        private System.Action<byte[]> receiveUnity; //需要向Unity主线程推送数据的方法（仅当useCrossCall为true时有效）

        private System.Action<byte[], int> feedback;  //部分的返回消息。例如用于实时网络状态判断。包的大小为8、12、30、36（长度由网络协议项目确定）

        /// <summary>
        /// 接收缓存
        /// </summary>
        private byte[] receBytes = new byte[1024];

        /// <summary>
        /// 0 means unknown: OnReceive then reads the length from the text header of the next read.
        /// CloseSocket resets it to 0, so each connection learns it again.
        /// </summary>
        private int stanLength = 0;             //标准数据包的长度，跟客户端的头部约定配合

        /// <summary>
        /// Offset at which the next BeginReceive writes into receBytes; nonzero only while a
        /// standard packet is partly received.
        /// </summary>
        private int halfLength = 0;             //接收缓存中已有的半包字节数

        private bool useCrossCall = false;      //是否跨线程调用，通常为true.

        /// <summary>
        /// Filled only when useCrossCall is false; OnReceive locks this queue object while
        /// enqueuing.
        /// </summary>
        private Queue<byte[]> receQueueData = new Queue<byte[]>();  //接受到的数据队列；(标准数据包队列)

        private byte[] halfPack = new byte[0];  //半个数据包的缓存。

        private byte[] multiPack = new byte[0];

        /// <summary>
        /// 网络中断时显示字节。10这个符号是需要跟服务器约定的。
        /// </summary>
        public byte[] NetworkBroken
        {
            get { return networkBroken; }
            set { networkBroken = value; }
        }

        /// <summary>
        /// 操作室指令，初步设计为可配置.主要用于触发计时(保证各端的时间戳整体同步)
        /// </summary>
        public byte[] OperationRoomCom
        {
            get { return operationRoomCom; }
            set { operationRoomCom = value; }
        }

        /// <summary>
        /// 重连指令，服务器断开重连后发送此消息更新；
        /// </summary>
        public byte[] ReconnectCom
        {
            get { return reconnectCom; }
            set { reconnectCom = value; }
        }

        /// <summary>
        /// 心跳包消息，空闲超过3秒时发送一个小数据包
        /// </summary>
        public byte[] Heartbeat
        {
            get { return heartbeat; }
            set { heartbeat = value; }
        }

        public Queue<byte[]> ReceQueueData
        {
            get { return receQueueData; }
        }

        /// <summary>
        /// 需要向Unity主线程中传入数据的委托
        /// </summary>
        public System.Action<byte[]> ReceiveUnity
        {
            get { return receiveUnity; }
            set { receiveUnity = value; }
        }

        /// <summary>
        /// 实例持有的数据。
        /// </summary>
        public System.Action<byte[], int> Feedback
        {
            get { return feedback; }
            set { feedback = value; }
        }

        /// <summary>
        /// 标准数据包的大小
        /// </summary>
        public int StanLength
        {
            get { return stanLength; }
            set {
                stanLength = value;
                // Reallocates the receive buffer to exactly one packet, so one read can never hold
                // more than one standard packet; bytes held in the old buffer are dropped.
                receBytes = new byte[stanLength];
            }
        }

        /// <summary>
        /// 是否使用跨线程调用
        /// </summary>
        public bool UseCrossCall
        {
            get { return useCrossCall; }
            set {
                useCrossCall = value;
                if (useCrossCall)
                {
                    //创建内部方法的回调物体
                    Loom.Init();
                }
            }
        }

        /// <summary>
        /// 是否已连接
        /// </summary>
        public bool IsConnected
        {
            // All three checks are needed: CloseSocket sets stage to NotConnected but leaves
            // mSocket in place, and Socket.Connected only reflects the last socket operation.
            get { return (stage == State.Connected) && (mSocket != null) && mSocket.Connected; }
        }

        /// <summary>
        /// Advanced once per queued packet, cycling through 0..10; HasNewData compares it with
        /// caReFlag.
        /// </summary>
        private int reFlag = -1;

        private int caReFlag = -1;

        /// <summary>
        /// 是否有新数据
        /// </summary>
        public bool HasNewData
        {
            get
            {
                // Returns true once per change of reFlag, then syncs the two. Since reFlag wraps
                // after 11 steps, eleven packets queued between two reads bring it back to the
                // same value and the read returns false; it signals a change, not a count.
                if (caReFlag != reFlag)
                {
                    caReFlag = reFlag;
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        #region 连接（Connect）和发送（Send）方法
        /// <summary>
        /// 与host：端口 进行连接
        /// </summary>
        /// <param name="host">IP</param>
        /// <param name="port">端口号</param>
        public void Connect(string host, int port)
        {
            this.stage = State.Connecting;
            // Each call builds a fresh socket, so callbacks belonging to an older socket can be
            // told apart by comparing with mSocket.
            mSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                // Set only while still null: a later call with another host connects there, but
                // the retries in OnConnectResult and Connect() keep using the first endpoint.
                if (tcpEndPoint == null) tcpEndPoint = new IPEndPoint(Array.Find(Dns.GetHostAddresses(host), a => a.AddressFamily == AddressFamily.InterNetwork), port);
                //BeginConnect()使用异步的方式进行net连接。
                IAsyncResult result = mSocket.BeginConnect(host, port, new AsyncCallback(OnConnectResult), mSocket);
                //连接超时（3s），中断连接
                Thread thr = new Thread(new ParameterizedThreadStart(CancelConnect));
                // The watchdog waits up to 3 s on the connect handle and closes the socket if it
                // has not finished. That makes EndConnect throw and so leads into the retry path.
                thr.Start(result);
            }
            catch (Exception ex)
            {
                UDebug.LogError(printHead + ex.Message + "Connect->BeginConnect");
                this.CloseSocket();
            }
        }

        /// <summary>
        /// 重连
        /// </summary>
        public void Connect()
        {
            if (tcpEndPoint == null)
            {
                UDebug.LogError(printHead + "tcpEndPoint为空");
                return;
            }
            Connect(tcpEndPoint.Address.ToString(), tcpEndPoint.Port);
        }

        /// <summary>
        /// 连接结果处理
        /// </summary>
        /// <param name="result"></param>
        private void OnConnectResult(IAsyncResult result)
        {
            if (tcpEndPoint == null)
            {
                tcpEndPoint = (IPEndPoint)this.mSocket.RemoteEndPoint;
            }
            Socket socket = result.AsyncState as Socket;
            if (socket == null)
            {
                return;

            }
            // Callbacks from a socket that has since been replaced are ignored.
            if (this.mSocket != null && socket == this.mSocket)
            {
                bool isSucceed = true;
                try
                {
                    socket.EndConnect(result);
                }
                catch (Exception e)
                {
                    if (socket == this.mSocket)
                    {
                        // Clearing mSocket makes IsConnected false until a retry creates a new
                        // socket.
                        this.mSocket = null;
                    }
                    socket.Close();
                    UDebug.LogError(printHead + e.Message + ":OnConnectResult->EndConnect");
                    isSucceed = false;
                }
                if (isSucceed)
                {
                    UDebug.Log(printHead + "成功连接！");
                    stage = State.Connected;

                    if (operationRoomCom != null && operationRoomCom.Length > 0)
                    {
                        //发送操作室指令，从服务器端获取时间戳数据
                        SendMessage(operationRoomCom);
                    }

                    //开始接收数据
                    StartReceiving();

                    //开启定时器
                    if (heartbeat != null)
                    {
                        // A new timer is made on each successful connect; CloseSocket disposes it.
                        timer = new Timer(new TimerCallback(SendHeartPkt));
                        timer.Change(500, 100);//0.5秒后开始按照0.1秒的循环发送
                    }
                }
                else if (!exitMarker)
                {
                    // Blocks this callback's thread for 2 s, then starts a new attempt. With the 3
                    // s timeout this repeats until a connect succeeds or CloseSocket(true) sets
                    // exitMarker.
                    Thread.Sleep(2000);
                    UDebug.Log(printHead + "正在重连");
                    Connect(tcpEndPoint.Address.ToString(), tcpEndPoint.Port);
                }
            }

        }

        /// <summary>
        /// 取消连接、关闭套接字
        /// </summary>
        /// <param name="obj"></param>
        private void CancelConnect(object obj)
        {
            IAsyncResult result = obj as IAsyncResult;
            if (result == null)
            {
                return;
            }
            // WaitOne returns false only on timeout; a connect that has completed, whether it
            // worked or failed, leaves the socket alone here.
            if (!result.AsyncWaitHandle.WaitOne(3000, true))
            {
                try
                {
                    Socket socket = ((Socket)result.AsyncState);
                    if (socket != null)
                    {
                        UDebug.LogError(printHead + "连接超时！");
                        Manager.DisplayDialog("网络连接超时，请检查网络", "确定", "取消");
                        socket.Close();
                    }

                }
                catch (Exception ex)
                {
                    UDebug.LogError(printHead + ex.Message + ":CancelConnect->(Socket)result.AsyncState");
                }

            }
        }
        #endregion

        #region 发送心跳包
        /// <summary>
        /// 发送心跳数据包
        /// </summary>
        /// <param name="state"></param>
        private void SendHeartPkt(object state)
        {
            // The timer ticks every 100 ms, but a heartbeat goes out only after more than 3 s
            // without a completed send. For example, a send completing at 10.0 s holds heartbeats
            // back until the first tick after 13.0 s.
            double dSpan = DateTime.Now.Subtract(lastSendTime).TotalSeconds;

            if ((dSpan > 3) && IsConnected)
            {
                //头部约定
                SendMessage(heartbeat);
            }
        }
        #endregion

        #region 发送数据
        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="bytes"></param>
        public void SendMessage(byte[] bytes)
        {
            try
            {
                // bytes is passed as state so OnSend can compare the sent count with its length.
                // If mSocket is null or closed, the call throws and the error is only logged.
                mSocket.BeginSend(bytes, 0, bytes.Length, SocketFlags.None, new AsyncCallback(OnSend), bytes);
            }
            catch (Exception ex)
            {
                UDebug.LogError(printHead + ex.Message + ":SendMessage->BeginSend");
            }
        }

        /// <summary>
        /// 数据发送完成后的操作
        /// </summary>
        /// <param name="result"></param>
        private void OnSend(IAsyncResult result)
        {
            // Completions arriving after CloseSocket are dropped without touching the closed
            // socket.
            if (this.stage == State.NotConnected)
            {
                return;
            }

            byte[] totalBytes = result.AsyncState as byte[];//转化为字节数组

            int length;
            try
            {
                length = mSocket.EndSend(result);
            }
            catch (Exception ex)
            {
                UDebug.LogError(printHead + ex.Message + ":OnSend->EndSend");
                return;
            }

            //更新时间
            lastSendTime = DateTime.Now;

            UDebug.Log(printHead + "发送的字节数：" + length);

            // On a partial send the unsent tail is copied and sent as a new buffer whose
            // completion returns here, so this repeats until every byte is out. For example, 100
            // bytes with 60 sent sends a 40-byte array next.
            if (totalBytes.Length != length)
            {
                UDebug.Log(printHead + "消息未能一次全部发送");
                //未能一次发送的，则进行第二次发送
                try
                {
                    byte[] newByte = new byte[totalBytes.Length - length];
                    Array.Copy(totalBytes, length, newByte, 0, newByte.Length);
                    mSocket.BeginSend(newByte, 0, newByte.Length, SocketFlags.None, new AsyncCallback(OnSend), newByte);
                }
                catch (Exception ex)
                {
                    UDebug.LogError(printHead + ex.Message + ":OnSend->BeginSend");
                }
            }
        }
        #endregion

        #region 接受数据
        /// <summary>
        /// 开始接收数据并压入缓冲区
        /// </summary>
        public void StartReceiving()
        {
            if (mSocket != null && mSocket.Connected)
            {
                stage = State.Connected;
                // Discards any partial packet so that the first read lands at offset 0.
                halfLength = 0;
                try
                {
                    mSocket.BeginReceive(receBytes, 0, receBytes.Length, SocketFlags.None, new AsyncCallback(OnReceive), mSocket);
                }
                catch (Exception e)
                {
                    UDebug.LogError(printHead + e.Message + ":StartReceiving->BeginReceive");
                    this.CloseSocket();
                }
            }
        }

        /// <summary>
        /// 接收完成后
        /// </summary>
        /// <param name="result"></param>
        private void OnReceive(IAsyncResult result)
        {
            if (this.stage == State.NotConnected)
            {
                return;
            }
            Socket eSocket = result.AsyncState as Socket;
            int len = 0;
            if (eSocket != this.mSocket)
            {
                //被抛弃的Socket对象，之间异步返回值
                return;
            }
            try
            {
                len = eSocket.EndReceive(result);
            }
            catch (Exception ex)
            {
                UDebug.LogError(printHead + ex.Message + ":OnReceive->EndReceive");
                this.CloseSocket();
                // A drop that was not requested is reported through networkBroken. len stays 0
                // here, and CloseSocket has already set NotConnected, so the zero-length branch
                // below does not report it a second time.
                if (!exitMarker)
                {
                    //转发“网络断开”
                    if (feedback != null)
                    {
                        feedback(networkBroken, networkBroken.Length);
                    }
                }
            }
            if (len > 0)
            {
                //接上缓存中已有的半包
                int half = halfLength;
                // len now counts every byte in receBytes from offset 0. For example, with
                // stanLength 100 a first read of 60 sets halfLength to 60, and a second read of 40
                // gives 40 + 60 = 100, a full packet.
                len += half;
                halfLength = 0;
                // Checked before the status sizes, so if stanLength is 8, 12, 30 or 36, reads of
                // that size are treated as standard packets.
                if (len == stanLength)
                {
                    UDebug.Log(printHead + "收到有效数据:" + len);
                    // Either posted as a copy to ReceiveUnity on the Unity thread, or cloned into
                    // the queue; the clone matters because the next read reuses receBytes.
                    if (useCrossCall)
                    {
                        if (receiveUnity != null)
                        {
                            DoOnUnityThread(receiveUnity, this.receBytes);
                        }

                    }
                    else
                    {
                        lock (receQueueData)
                        {
                            //压入队列
                            receQueueData.Enqueue((byte[])receBytes.Clone());
                        }
                        reFlag++;
                        if (reFlag > 10)
                        {
                            reFlag = 0;
                        }
                    }
                }
                else if (half == 0 && (len == 12 || len == 8 || len == 30 || len == 36))
                {
                    if (feedback != null)
                    {
                        feedback(receBytes, len);
                    }
                    if (len == 36 && useCrossCall)
                    {
                        DoOnUnityThread(receiveUnity, this.receBytes);
                    }
                }
                else
                {
                    UDebug.Log(printHead + "收到问题包数据:" + len);

                    //从问题包中得到数据包长度
                    if (stanLength == 0)
                    {
                        //将错误数据也发送出去
                        if (useCrossCall)
                        {
                            if (receiveUnity != null)
                            {
                                DoOnUnityThread(receiveUnity, this.receBytes);
                            }
                        }

                        int headLength;
                        if (Int32.TryParse(Encoding.UTF8.GetString(receBytes, 0, 6), out headLength) && headLength >= 0)
                        {
                            StanLength = headLength + 6;
                            UDebug.Log("标准数据包长度被重置为：" + stanLength);
                        }
                        else
                        {
                            UDebug.LogError(printHead + "数据包长度无效");
                        }
                    }
                    else
                    {
                        //标准包被拆开：留在缓存中，继续接收余下的部分
                        halfLength = len;
                    }
                }

                //继续接收数据
                if (this.stage == State.NotConnected)
                {
                    return;
                }
                try
                {
                    // Continues at offset halfLength so that a split packet is rebuilt in place.
                    mSocket.BeginReceive(receBytes, halfLength, receBytes.Length - halfLength, SocketFlags.None, new AsyncCallback(OnReceive), mSocket);
                }
                catch (Exception ex)
                {
                    UDebug.LogError(printHead + ex.Message + ":OnReceive->BeginReceive");
                    this.CloseSocket();
                }
            }
            else
            {
                UDebug.Log(printHead + "服务器返回数据长度异常：" + len);
                //服务器正常断开（收到0字节）：关闭并转发“网络断开”
                if (this.stage != State.NotConnected)
                {
                    this.CloseSocket();
                    if (feedback != null)
                    {
                        feedback(networkBroken, networkBroken.Length);
                    }
                }
            }

        }

        /// <summary>
        /// 处理读取到的数据缓冲
        /// </summary>
        /// <param name="length"></param>
        private bool CheckBuffer(int length)
        {
            // Splits a read of length bytes into standard packets. An exact length queues
            // receBytes itself. A longer read queues one or two stanLength slices; since length /
            // stanLength is integer division, 200 to 299 bytes with stanLength 100 give two. A
            // shorter read is kept in halfPack until another short read follows.
            if (length == 0)
            {
                return false;
            }

            if (length == stanLength)
            {
                receQueueData.Enqueue(receBytes);
                return true;
            }
            else if (length > stanLength)
            {
                multiPack = new byte[stanLength];
                Array.Copy(receBytes, 0, multiPack, 0, stanLength);
                receQueueData.Enqueue(multiPack);
                if (length / stanLength == 2)
                {
                    //第二个数据包
                    multiPack = new byte[stanLength];
                    Array.Copy(receBytes, stanLength, multiPack, 0, stanLength);
                    receQueueData.Enqueue(multiPack);
                }
            }
            else
            {
                if (halfPack.Length == 0)
                {
                    halfPack = new byte[length];
                    Array.Copy(receBytes, 0, halfPack, 0, length);
                }
                else
                {
                    byte[] adjuectBytes = new byte[length];
                    Array.Copy(receBytes, 0, adjuectBytes, 0, length);
                    Array.Copy(halfPack, 0, receBytes, 0, length);
                    Array.Copy(adjuectBytes, 0, receBytes, length, length);
                    receQueueData.Enqueue(receBytes);
                }
            }
            return true;
        }

        #endregion

        #region 关闭Socket
        /// <summary>
        /// 关闭Socket.
        /// </summary>
        public void CloseSocket()
        {
            CloseSocket(false);
        }
        /// <summary>
        /// 关闭Socket
        /// </summary>
        /// <param name="exitMarker">退出标记</param>
        public void CloseSocket(bool exitMarker)
        {
            // true stops OnConnectResult from retrying and OnReceive from reporting networkBroken;
            // the parameterless overload passes false, which keeps both.
            this.exitMarker = exitMarker;
            stage = State.NotConnected;
            if (mSocket != null)
            {
                if (mSocket.Connected)
                {
                    mSocket.Shutdown(SocketShutdown.Both);
                }
                // Written to the field rather than through StanLength, so receBytes keeps its size
                // while the next connection learns the packet length from its header.
                stanLength = 0;
                mSocket.Close();
                UDebug.Log(printHead + "Socket关闭");
            }
            // Stops the heartbeat timer; OnConnectResult creates a new one on the next successful
            // connect.
            if (heartbeat != null && timer != null)
            {
                timer.Dispose();
            }
        }
        #endregion

        #region 用于输出调试的小方法
        private void Print(object msg)
        {
            UDebug.Log(msg);
        }

        private void PrintError(object msg)
        {
            UDebug.LogError(msg);
        }
        #endregion
    }


}
