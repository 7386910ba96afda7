// Stand-in for a mobile device (phone or tablet running the page viewer) as the editor talks to it
// through quadaNix.Protocol: it answers mobile searches with its screen and receives the project.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using quadaNix.Config;
using quadaNix.Main.Models;
using quadaNix.Protocol;
using quadaNix.Protocol.DataStructs;

namespace DeviceSim
{
    /// <summary>
    /// A mobile device on (address, ConfigBase.Protocol.MobilePort): UDP for searches, TCP on the
    /// same port for the project.
    /// </summary>
    public class MobileDeviceSim : IDisposable
    {
        public readonly IPAddress Address;
        public string Name = "Tablet";
        public Enum_DevicePlatform Platform = Enum_DevicePlatform.Android;
        public Enum_DeviceIdom Idom = Enum_DeviceIdom.Tablet;
        public int Width = 1920;
        public int Height = 1200;
        public float Density = 1.5f;

        /// <summary>
        /// The last project received.
        /// </summary>
        public byte[] Project;
        public event EventHandler ProjectReceived;

        private readonly UdpClient udp;
        private readonly TcpListener tcp;

        public MobileDeviceSim(IPAddress address)
        {
            Address = address;
            udp = new UdpClient(new IPEndPoint(address, ConfigBase.Protocol.MobilePort));
            tcp = new TcpListener(address, ConfigBase.Protocol.MobilePort);
            tcp.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            tcp.Start();
            new Thread(SearchLoop) { IsBackground = true }.Start();
            new Thread(ProjectLoop) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            udp.Close();
            tcp.Stop();
        }

        private void SearchLoop()
        {
            while (true)
            {
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                byte[] data;
                try
                {
                    data = udp.Receive(ref from);
                }
                catch (SocketException)
                {
                    if (udp.Client == null)
                    {
                        return;
                    }
                    continue;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                MsgData msg = MsgData.FromBytes(data);
                if (msg != null && msg.messageType == MsgType.MSG_SEARCH_MOBILE)
                {
                    mobile_devInfo info = new mobile_devInfo { ipaddr = Address.GetAddressBytes(), name = new byte[32], platform = Platform, idom = Idom, width = Width, height = Height, density = Density };
                    Encoding.UTF8.GetBytes(Name).CopyTo(info.name, 0);
                    byte[] frame = new MsgData { messageType = MsgType.MSG_MOBILE_DEVINFO, data = DataPack.ToBytes(info) }.ToCmdBytes();
                    udp.Send(frame, frame.Length, from);
                }
            }
        }

        private void ProjectLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = tcp.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    byte[] head = Read(stream, MsgData.HEADLENGTH);
                    if (head == null || head[0] != MsgData.SYNC || BitConverter.ToUInt16(head, 2) != (ushort)MsgType.MSG_UPGRADE)
                    {
                        continue;
                    }
                    byte[] project = Read(stream, BitConverter.ToInt32(head, 4));
                    if (project == null)
                    {
                        continue;
                    }
                    Project = project;
                    byte[] reply = new MsgData { messageType = MsgType.MSG_UPGRADE_RES, data = new byte[] { 1 } }.ToCmdBytes();
                    stream.Write(reply, 0, reply.Length);
                    ProjectReceived?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Exactly count bytes, or null when the sender stops first.
        /// </summary>
        private static byte[] Read(NetworkStream stream, int count)
        {
            byte[] bytes = new byte[count];
            int read = 0, n;
            while (read < count && (n = stream.Read(bytes, read, count - read)) > 0)
            {
                read += n;
            }
            return read == count ? bytes : null;
        }
    }
}
