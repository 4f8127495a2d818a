/*
 * TCP client for a server that frames every message with a 6-digit decimal length. Connect and
 * Send start asynchronous socket operations and return a SocketState at once. The socket
 * callbacks, or a 5-second watchdog passed to Loom.RunAsync, mark that state done or failed, and
 * callers poll it. A successful connect starts a background thread that reads whole frames and
 * hands each body to onReceive. Any failure ends in Close, which fires onClose once and releases
 * the socket, thread and handlers.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;

namespace VELNELIA.VALDEZO
{
    /// <summary>
    /// 基于TCP/IP的SOCKET客户端服务
    /// </summary>
    public class SocketClient
    {
        /// <summary>
        /// Keeps the outgoing bytes with the state so SendCallback can work out what remains after
        /// a partial send.
        /// </summary>
        private class SendState : SocketState
        {
            public byte[] bytes;

            public SendState(byte[] bytes, SocketClient client)
                : base(client)
            {
                this.bytes = bytes;
            }
        }

        /// <summary>
        /// 报文的头长度
        /// </summary>
        private const int headLength = 6;
        /// <summary>
        /// Loop flag for the receive thread; Close clears it so the loop stops at its next check.
        /// </summary>
        private bool m_Receive;

        /// <summary>
        /// 客户端连接到服务器的套接字
        /// </summary>
        private Socket m_Socket;
        /// <summary>
        /// 接收消息的线程
        /// </summary>
        private Thread m_ReceiveThread;

        /// <summary>
        /// 是否已经连接到服务器
        /// </summary>
        private bool m_Connected;
        /// <summary>
        /// 接收到消息时
        /// </summary>
        public event BytesCallback onReceive;
        /// <summary>
        /// 断开连接时
        /// </summary>
        public event Callback onClose;

        /// <summary>
        /// 构造方法
        /// </summary>
        public SocketClient(IPEndPoint ep, BytesCallback receive)
            : this(ep.Address.ToString(), ep.Port, receive)
        {
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        public SocketClient(string ip, int port, BytesCallback receive)
        {
            // Connect must run before Send, since Send reads the socket that Connect creates.
            this.ip = ip;
            this.port = port;
            this.onReceive += receive;
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        public SocketClient(IPEndPoint ep, BytesCallback receive, Callback close)
            : this(ep.Address.ToString(), ep.Port, receive, close)
        {
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        public SocketClient(string ip, int port, BytesCallback receive, Callback close)
        {
            this.ip = ip;
            this.port = port;
            this.onReceive += receive;
            this.onClose += close;
        }

        /// <summary>
        /// 是否已经连接到服务器
        /// </summary>
        public bool connected
        {
            get
            {
                return m_Connected;
            }
        }
        public string ip
        {
            get;
            private set;
        }
        public int port
        {
            get;
            private set;
        }

        public SocketState Connect()
        {
            SocketState state = new SocketState(this);
            m_Socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
            //解析服务器IP
            IPAddress serverIP = null;
            // Any letter in the address makes it a host name, resolved through DNS using the first
            // address returned; otherwise it must parse as a literal IP.
            if (Regex.Matches(ip, "[a-zA-Z]").Count > 0)
            {
                IPHostEntry hostInfo = Dns.GetHostEntry(ip);
                serverIP = hostInfo.AddressList[0];
            }
            else
            {
                serverIP = IPAddress.Parse(ip);
            }
            Debug.Log(serverIP.ToString());
            IPEndPoint endPoint = new IPEndPoint(serverIP, port);
            try
            {
                // Returns without blocking. ConnectCallback completes the state, and the watchdog
                // waits up to 5000 ms, then closes and reports "Time Out!" if the connect has not
                // finished.
                IAsyncResult result = m_Socket.BeginConnect(endPoint, new AsyncCallback(ConnectCallback), state);
                Loom.RunAsync(() =>
                {
                    bool isSuccess = result.AsyncWaitHandle.WaitOne(5000, true);
                    if (!isSuccess)
                    {
                        Close();
                        state.error = "Time Out!";
                        state.isDone = true;
                    }
                });
            }
            catch (Exception ex)
            {
                Close();
                state.isDone = true;
                state.error = ex.Message;
            }
            return state;
        }

        public SocketState Send(byte[] bytes)
        {
            SendState state = new SendState(bytes, this);
            // A dropped socket fails at once with "Disconnect" instead of starting a send.
            if (m_Socket == null || !m_Socket.Connected)
            {
                Close();
                state.isDone = true;
                state.error = "Disconnect";
                return state;
            }
            try
            {
                // Same pattern as Connect: SendCallback completes the state, and a 5-second
                // watchdog fails it if the send has not finished.
                IAsyncResult result = m_Socket.BeginSend(bytes, 0, bytes.Length, SocketFlags.None, new AsyncCallback(SendCallback), state);
                Loom.RunAsync(() =>
                {
                    bool isSuccess = result.AsyncWaitHandle.WaitOne(5000, true);
                    if (!isSuccess)
                    {
                        Close();
                        state.error = "Time Out!";
                        state.isDone = true;
                    }
                });
            }
            catch (Exception ex)
            {
                Close();
                state.isDone = true;
                state.error = ex.Message;
            }
            return state;
        }

        /// <summary>
        /// Runs on the background thread started by ConnectCallback and blocks inside Receive. TCP
        /// may return fewer bytes than asked for, so the header and the body are each read in a
        /// loop until complete. A read of zero or less means the peer closed, which ends the
        /// thread.
        /// </summary>
        private void Receive()
        {
            while (m_Receive)
            {
                if (!m_Socket.Connected)
                {
                    Close();
                    break;
                }
                try
                {
                    //接收报文长度
                    byte[] head = new byte[headLength];
                    int position = 0;
                    while (position != headLength)
                    {
                        int read = m_Socket.Receive(head, position, headLength - position, SocketFlags.None);
                        if (read <= 0)
                        {
                            Close();
                            return;
                        }
                        position += read;
                    }
                    //解析报文长度
                    int length = int.Parse(Encoding.UTF8.GetString(head));
                    // The header is decimal text, so "000032" means a 32-byte body follows. A
                    // header that is not a number throws into the catch, which closes the link.
                    if (length < 0)
                    {
                        Close();
                        break;
                    }

                    //接收指定长度数据
                    byte[] data = new byte[length];
                    int pos = 0;
                    while (pos != length)
                    {
                        int read = m_Socket.Receive(data, pos, data.Length - pos, SocketFlags.None);
                        if (read <= 0)
                        {
                            Close();
                            return;
                        }
                        pos += read;
                    }

                    //处理数据
                    if (onReceive != null)
                        onReceive(data);
                }
                catch
                {
                    Close();
                    break;
                }
            }
        }

        private void ConnectCallback(IAsyncResult result)
        {
            // Runs when the connect attempt completes. Only a successful EndConnect starts the
            // receive thread, and isDone is set last, so a poller sees any error before it sees
            // completion.
            SocketState state = result.AsyncState as SocketState;
            bool succeed = true;
            try
            {
                m_Socket.EndConnect(result);
            }
            catch (Exception ex)
            {
                Close();
                state.error = ex.Message;
                succeed = false;
            }
            if (succeed)
            {
                m_Connected = true;
                m_Receive = true;
                m_ReceiveThread = new Thread(Receive);
                m_ReceiveThread.IsBackground = true;
                m_ReceiveThread.Start();
            }
            state.isDone = true;
        }

        private void SendCallback(IAsyncResult result)
        {
            SendState sendState = result.AsyncState as SendState;
            byte[] bytes = sendState.bytes;
            try
            {
                // If only part of the buffer went out, the rest goes out with the same state: with
                // 100 bytes and 60 accepted, a 40-byte array is copied from offset 60.
                int length = m_Socket.EndSend(result);
                if (length != bytes.Length)
                {
                    try
                    {
                        //剩余字节的字节数组
                        byte[] leftbytes = new byte[bytes.Length - length];
                        Array.Copy(bytes, length, leftbytes, 0, leftbytes.Length);
                        sendState.bytes = leftbytes;
                        m_Socket.BeginSend(leftbytes, 0, leftbytes.Length, SocketFlags.None, new AsyncCallback(SendCallback), sendState);
                    }
                    catch (Exception ex)
                    {
                        Close();
                        sendState.error = ex.Message;
                        sendState.isDone = true;
                    }
                    return;
                }
            }
            catch (Exception ex)
            {
                Close();
                sendState.error = ex.Message;
                sendState.isDone = true;
                return;
            }
            sendState.isDone = true;
        }

        /// <summary>
        /// 关闭连接
        /// </summary>
        public void Close()
        {
            // The m_Connected guard lets Close run once per connection, so later calls from
            // callbacks, watchdogs and the receive loop return at once. A connect that failed has
            // no connection to end, so only its socket is closed.
            if (!m_Connected)
            {
                if (m_Socket != null)
                    m_Socket.Close();
                return;
            }
            m_Connected = false;
            // onClose fires before the events are cleared, and then both are emptied, so nothing
            // from this connection is called again.
            if (onClose != null)
                onClose();
            onClose = null;
            m_Receive = false;
            onReceive = null;
            // Closing the socket below makes a Receive blocked on the receive thread throw, which
            // that loop catches.
            if (m_ReceiveThread != null)
                m_ReceiveThread.Interrupt();
            if (m_Socket != null)
            {
                // Shutdown can throw on a half-broken socket, so its failure is ignored and the
                // socket is still closed.
                if (m_Socket.Connected)
                {
                    try
                    {
                        m_Socket.Shutdown(SocketShutdown.Both);
                    }
                    catch
                    {
                    }
                }
                m_Socket.Close();
            }
            m_Socket = null;
        }
    }
}
