using System;
using System.Collections.Generic;
using System.Net;
using quadaNix.Protocol;

namespace UserRun.Models
{
    /// <summary>
    /// 设备管理: the devices found and the devices online.
    /// </summary>
    public static class DevManager
    {
        public static Dictionary<IPAddress, Device> SearchedDevices = new Dictionary<IPAddress, Device>();
        public static Dictionary<IPAddress, Device> OnlinedDevices = new Dictionary<IPAddress, Device>();

        /// <summary>
        /// A device went offline: IP.
        /// </summary>
        public static event EventHandler<NetEventArgs> CurrentDeviceOfflined;

        /// <summary>
        /// Takes the device off the online list and raises CurrentDeviceOfflined.
        /// </summary>
        public static void CurrentDeviceOffline(Device device)
        {
            OnlinedDevices.Remove(device.IPAddr);
            CurrentDeviceOfflined?.Invoke(device, new NetEventArgs { IP = device.IPAddr });
        }
    }
}
