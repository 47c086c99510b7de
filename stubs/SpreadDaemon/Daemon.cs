// Stand-in for the Spread group-communication daemon, which no package registry serves. It is a
// single daemon on 127.0.0.1 that speaks the client protocol exactly as Spread/Spread*.cs
// writes and reads it: the handshake, private names, joins and leaves, delivery of regular
// messages, membership messages and kills. Transitions and network partitions need several
// daemons, so it never sends them. All ints are little-endian.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SpreadDaemon
{
    public sealed class Daemon
    {
        const int GroupNameSize = 32;
        const int HeaderSize = 48;
        const int EndianMark = unchecked((int)0x80000080);
        const int Regular = 63, SelfDiscard = 64;
        const int CausedByJoin = 256, CausedByLeave = 512, CausedByDisconnect = 1024, RegMembership = 4096;
        const int Join = 0x10000, Leave = 0x20000, Kill = 0x40000;

        sealed class Client
        {
            public string Name;
            public Stream Stream;
        }

        readonly TcpListener listener;
        readonly object gate = new object();
        readonly List<Client> clients = new List<Client>();
        readonly Dictionary<string, List<Client>> groups = new Dictionary<string, List<Client>>();
        readonly int started = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        int connections, changes;

        public static void Main(string[] args)
        {
            Daemon daemon = new Daemon(args.Length > 0 ? int.Parse(args[0]) : 4803);
            Console.WriteLine("SpreadDaemon listening on 127.0.0.1:{0}", daemon.Port);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Listens on the loopback port; 0 takes a free one.</summary>
        public Daemon(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Start(() =>
            {
                while (true) Serve(listener.AcceptTcpClient());
            });
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        /// <summary>Stops listening and closes every connection.</summary>
        public void Stop()
        {
            listener.Stop();
            lock (gate)
                foreach (Client c in clients) c.Stream.Close();
        }

        static void Start(ThreadStart body)
        {
            new Thread(() =>
            {
                try { body(); }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        void Serve(TcpClient tcp)
        {
            Start(() =>
            {
                Client client = null;
                try
                {
                    NetworkStream stream = tcp.GetStream();
                    client = Handshake(stream);
                    while (Handle(client, ReadExactly(stream, HeaderSize))) { }
                }
                finally
                {
                    if (client != null) lock (gate) Disconnect(client);
                    tcp.Close();
                }
            });
        }

        Client Handshake(NetworkStream stream)
        {
            // Version 4.0.0, the membership flag, then a length byte and the wanted name.
            byte[] request = ReadExactly(stream, 5);
            string user = Encoding.ASCII.GetString(ReadExactly(stream, request[4]));
            // One auth method, NULL; the client answers with a 90-byte choice.
            Write(stream, new byte[] { 4, (byte)'N', (byte)'U', (byte)'L', (byte)'L' });
            ReadExactly(stream, 90);
            Client client = new Client { Stream = stream };
            lock (gate)
            {
                connections++;
                if (user.Length == 0) user = "user" + connections;
                if (user.Length > 10) user = user.Substring(0, 10);
                client.Name = "#" + user + "#localhost";
                if (clients.Exists(c => c.Name == client.Name))
                    client.Name = "#" + user + "-" + connections + "#localhost";
                clients.Add(client);
            }
            MemoryStream reply = new MemoryStream();
            reply.Write(new byte[] { 1, 4, 0, 0, (byte)client.Name.Length }, 0, 5);
            byte[] name = Encoding.ASCII.GetBytes(client.Name);
            reply.Write(name, 0, name.Length);
            Write(stream, reply.ToArray());
            return client;
        }

        /// <summary>Reads the rest of one client message and acts on it; false ends the connection.</summary>
        bool Handle(Client client, byte[] header)
        {
            int type = BitConverter.ToInt32(header, 0) & ~EndianMark;
            int hint = BitConverter.ToInt32(header, 40);
            string[] names = new string[BitConverter.ToInt32(header, 36)];
            byte[] groupBytes = ReadExactly(client.Stream, names.Length * GroupNameSize);
            byte[] data = ReadExactly(client.Stream, BitConverter.ToInt32(header, 44));
            for (int i = 0; i < names.Length; i++)
                names[i] = Encoding.ASCII.GetString(groupBytes, i * GroupNameSize, GroupNameSize).TrimEnd('\0');
            lock (gate)
            {
                if ((type & Kill) != 0)
                    return false;
                if ((type & Join) != 0)
                    JoinGroup(client, names[0]);
                else if ((type & Leave) != 0)
                    LeaveGroup(client, names[0]);
                else if ((type & Regular) != 0)
                    Deliver(client, type, hint, names, data);
            }
            return true;
        }

        void JoinGroup(Client client, string group)
        {
            List<Client> members;
            if (!groups.TryGetValue(group, out members))
                groups[group] = members = new List<Client>();
            if (members.Contains(client))
                return;
            members.Add(client);
            AnnounceChange(group, members, CausedByJoin, client);
        }

        void LeaveGroup(Client client, string group)
        {
            List<Client> members;
            if (!groups.TryGetValue(group, out members) || !members.Remove(client))
                return;
            AnnounceChange(group, members, CausedByLeave, client);
            // The member that left learns it alone, as a self-leave.
            Send(client, Message(CausedByLeave, group, new string[0], 0, new byte[0]));
        }

        void Disconnect(Client client)
        {
            clients.Remove(client);
            foreach (KeyValuePair<string, List<Client>> group in new List<KeyValuePair<string, List<Client>>>(groups))
                if (group.Value.Remove(client))
                    AnnounceChange(group.Key, group.Value, CausedByDisconnect, client);
        }

        /// <summary>
        /// Tells every member the new roster: the members' names in join order, then a new group
        /// id, one change entry and the name of the member that changed.
        /// </summary>
        void AnnounceChange(string group, List<Client> members, int cause, Client changed)
        {
            if (members.Count == 0)
            {
                groups.Remove(group);
                return;
            }
            MemoryStream body = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(body);
            writer.Write(1);
            writer.Write(started);
            writer.Write(++changes);
            writer.Write(1);
            writer.Write(0);
            writer.Write(1);
            writer.Write(Padded(changed.Name));
            byte[] message = Message(RegMembership | cause, group, members.ConvertAll(m => m.Name).ToArray(), 0, body.ToArray());
            foreach (Client member in members) Send(member, message);
        }

        /// <summary>
        /// One copy to each client that is in a named group or whose private name is named, the
        /// sender too unless it asked for SelfDiscard.
        /// </summary>
        void Deliver(Client sender, int type, int hint, string[] names, byte[] data)
        {
            byte[] message = Message(type, sender.Name, names, hint, data);
            foreach (Client client in clients)
            {
                if (client == sender && (type & SelfDiscard) != 0)
                    continue;
                if (Array.Exists(names, n => n == client.Name || (groups.ContainsKey(n) && groups[n].Contains(client))))
                    Send(client, message);
            }
        }

        static byte[] Message(int type, string sender, string[] names, int hint, byte[] data)
        {
            MemoryStream message = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(message);
            writer.Write(type | EndianMark);
            writer.Write(Padded(sender));
            writer.Write(names.Length);
            writer.Write(hint | EndianMark);
            writer.Write(data.Length);
            foreach (string name in names) writer.Write(Padded(name));
            writer.Write(data);
            return message.ToArray();
        }

        static byte[] Padded(string name)
        {
            byte[] bytes = new byte[GroupNameSize];
            Encoding.ASCII.GetBytes(name, 0, Math.Min(name.Length, GroupNameSize), bytes, 0);
            return bytes;
        }

        static void Send(Client client, byte[] message)
        {
            // A client whose socket has failed is dropped by its own reading thread.
            try { Write(client.Stream, message); }
            catch (Exception) { }
        }

        static void Write(Stream stream, byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
        }

        static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
                if ((n = stream.Read(buffer, read, count - read)) == 0)
                    throw new EndOfStreamException();
            return buffer;
        }
    }
}
