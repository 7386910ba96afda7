using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using quadaNix.Common;
using quadaNix.Config;

namespace quadaNix.Protocol
{
    /// <summary>
    /// UDP表: one socket per device address, and one per network card for searches.
    /// </summary>
    public static class UDPCollection
    {
        public static Dictionary<IPAddress, UDPSingle> DicUDPHelper = new Dictionary<IPAddress, UDPSingle>();

        /// <summary>
        /// Search sockets, each bound to one local address, so a search leaves every card.
        /// </summary>
        public static List<UDPSingle> ListMultiNet = new List<UDPSingle>();

        /// <summary>
        /// Renews the search sockets for the network cards that are up now.
        /// </summary>
        public static void GetMultiNetIp()
        {
            lock (ListMultiNet)
            {
                foreach (UDPSingle udp in ListMultiNet)
                {
                    udp.Close();
                }
                ListMultiNet.Clear();
                foreach (UnicastIPAddressInformation address in NICSelectHelper.LocalAddresses())
                {
                    UDPSingle udp = new UDPSingle(IPAddress.Parse(ConfigBase.Protocol.SearchAddress));
                    udp.UdpSetLocalIP(address.Address);
                    ListMultiNet.Add(udp);
                }
            }
        }

        /// <summary>
        /// The socket of the address, made on first use.
        /// </summary>
        public static UDPSingle GetUDP(IPAddress ip)
        {
            lock (DicUDPHelper)
            {
                UDPSingle udp;
                if (!DicUDPHelper.TryGetValue(ip, out udp))
                {
                    udp = new UDPSingle(ip);
                    DicUDPHelper.Add(ip, udp);
                }
                return udp;
            }
        }
    }
}
