using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace quadaNix.Common
{
    /// <summary>
    /// 网卡选择: finds the local network card address that reaches a device.
    /// </summary>
    public class NICSelectHelper
    {
        /// <summary>
        /// Hands selected the local IPv4 address whose subnet holds the device, or the first
        /// local IPv4 address when none does; with no address at all it is not called.
        /// </summary>
        public void StartSelect(IPAddress devIP, Action<UnicastIPAddressInformation> selected)
        {
            UnicastIPAddressInformation first = null;
            byte[] dev = devIP.GetAddressBytes();
            foreach (UnicastIPAddressInformation address in LocalAddresses())
            {
                byte[] local = address.Address.GetAddressBytes();
                byte[] mask = address.IPv4Mask.GetAddressBytes();
                bool same = true;
                for (int i = 0; i < 4; i++)
                {
                    same &= (local[i] & mask[i]) == (dev[i] & mask[i]);
                }
                if (same)
                {
                    selected(address);
                    return;
                }
                first = first ?? address;
            }
            if (first != null)
            {
                selected(first);
            }
        }

        /// <summary>
        /// The IPv4 addresses of the cards that are up, loopback included.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<UnicastIPAddressInformation> LocalAddresses()
        {
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.OperationalStatus != OperationalStatus.Up && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                {
                    continue;
                }
                foreach (UnicastIPAddressInformation address in nic.GetIPProperties().UnicastAddresses)
                {
                    if (address.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        yield return address;
                    }
                }
            }
        }
    }
}
