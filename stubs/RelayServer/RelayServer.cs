// Stand-in for the live-session relay server: TCP on 127.0.0.1, a port from its command line.
// Each frame is six decimal digits giving the length of the body that follows; the body starts
// with a four-digit command, and room and user ids are ten characters:
//   1002 room user                 joins the room; answered 9000 1002
//   1004 room user type payload    passed unchanged to every other member of the room, never back
//   1003 room user                 leaves the room; the others get 1006 room user
// A closed connection leaves its room the same way. There is no idle timeout. Every frame is
// logged on standard error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

static class RelayServer
{
    sealed class Member
    {
        public Stream stream;
        public string room, user;
    }

    static readonly List<Member> s_Members = new List<Member>();

    static int Main(string[] args)
    {
        int port;
        if (args.Length < 1 || !int.TryParse(args[0], out port))
        {
            Console.Error.WriteLine("usage: RelayServer <port>");
            return 1;
        }
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("listening " + ((IPEndPoint)listener.LocalEndpoint).Port);
        Console.Out.Flush();
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    static void Serve(TcpClient client)
    {
        var me = new Member { stream = client.GetStream() };
        try
        {
            byte[] head = new byte[6];
            int length;
            while (ReadAll(me.stream, head) && int.TryParse(Encoding.ASCII.GetString(head), out length) && length >= 4)
            {
                byte[] body = new byte[length];
                if (!ReadAll(me.stream, body))
                    break;
                string text = Encoding.UTF8.GetString(body);
                string command = text.Substring(0, 4);
                Console.Error.WriteLine("{0} {1}", client.Client.RemoteEndPoint, text.Length > 80 ? text.Substring(0, 80) + "..." : text);
                if (length < 24)
                    continue;
                string room = text.Substring(4, 10), user = text.Substring(14, 10);
                switch (command)
                {
                    case "1002":
                        Leave(me);
                        lock (s_Members)
                        {
                            me.room = room;
                            me.user = user;
                            s_Members.Add(me);
                        }
                        Write(me, Frame("9000" + "1002"));
                        break;
                    case "1004":
                        byte[] frame = new byte[6 + length];
                        head.CopyTo(frame, 0);
                        body.CopyTo(frame, 6);
                        foreach (var other in Others(me, room))
                            Write(other, frame);
                        break;
                    case "1003":
                        Leave(me);
                        break;
                }
            }
        }
        catch (IOException) { }
        catch (ObjectDisposedException) { }
        Leave(me);
        client.Close();
        Console.Error.WriteLine("closed");
    }

    static bool ReadAll(Stream stream, byte[] buffer)
    {
        int pos = 0;
        while (pos < buffer.Length)
        {
            int read = stream.Read(buffer, pos, buffer.Length - pos);
            if (read <= 0)
                return false;
            pos += read;
        }
        return true;
    }

    static byte[] Frame(string body)
    {
        return Encoding.UTF8.GetBytes(body.Length.ToString().PadLeft(6, '0') + body);
    }

    static List<Member> Others(Member me, string room)
    {
        lock (s_Members)
            return s_Members.FindAll(m => m != me && m.room == room);
    }

    static void Leave(Member me)
    {
        string room;
        lock (s_Members)
        {
            if (!s_Members.Remove(me))
                return;
            room = me.room;
        }
        byte[] frame = Frame("1006" + room + me.user);
        foreach (var other in Others(me, room))
            Write(other, frame);
    }

    static void Write(Member to, byte[] frame)
    {
        try
        {
            lock (to)
                to.stream.Write(frame, 0, frame.Length);
        }
        catch (IOException) { }
        catch (ObjectDisposedException) { }
    }
}
