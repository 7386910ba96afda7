using System;
using System.Net;
using System.Net.Sockets;

namespace quadaNix.Protocol
{
    /// <summary>
    /// 单设备UDP: the socket that talks to one address. Everything it receives goes to
    /// CommonMsgManager.
    /// </summary>
    public class UDPSingle
    {
        private readonly IPAddress ipAddr;
        private UdpClient udp;

        public UDPSingle(IPAddress ipaddr)
        {
            ipAddr = ipaddr;
            Bind(IPAddress.Any);
        }

        /// <summary>
        /// Moves the socket to the given local address (the network card facing the device). On
        /// the address it already has it stays, so the device keeps reaching it at its port.
        /// </summary>
        public void UdpSetLocalIP(IPAddress localIP)
        {
            if (!localIP.Equals(((IPEndPoint)udp.Client.LocalEndPoint).Address))
            {
                Bind(localIP);
            }
        }

        /// <summary>
        /// Sends the bytes to the address at the given port.
        /// </summary>
        public void Send(byte[] data, int port)
        {
            udp.Send(data, data.Length, new IPEndPoint(ipAddr, port));
        }

        public void Close()
        {
            udp.Close();
        }

        private void Bind(IPAddress localIP)
        {
            UdpClient old = udp;
            udp = new UdpClient(new IPEndPoint(localIP, 0));
            udp.EnableBroadcast = true;
            if (old != null)
            {
                old.Close();
            }
            Receive(udp);
        }

        private void Receive(UdpClient client)
        {
            while (true)
            {
                try
                {
                    client.BeginReceive(Recived, client);
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (SocketException ex) when (ex.SocketErrorCode == SocketError.ConnectionReset)
                {
                    // Windows reports each earlier datagram that found no listener once, on a
                    // receive; when one is waiting, the receive fails at once and is started again.
                }
            }
        }

        private void Recived(IAsyncResult ar)
        {
            UdpClient client = (UdpClient)ar.AsyncState;
            IPEndPoint from = null;
            byte[] data = null;
            try
            {
                data = client.EndReceive(ar, ref from);
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            catch (SocketException)
            {
                // An unreachable device makes Windows fail the next receive; the socket goes on.
            }
            if (client != udp)
            {
                return;
            }
            // Handed on before the next receive starts, so messages keep their order.
            if (data != null)
            {
                CommonMsgManager.Recive(from, data, null);
            }
            Receive(client);
        }
    }
}
