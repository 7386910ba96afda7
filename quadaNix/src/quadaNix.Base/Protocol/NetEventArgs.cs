using System;
using System.Net;

namespace quadaNix.Protocol
{
    /// <summary>
    /// 网络消息参数: what a device message carried.
    /// </summary>
    public class NetEventArgs : EventArgs
    {
        /// <summary>
        /// The device (0.0.0.0 for a message from a serial port).
        /// </summary>
        public IPAddress IP { get; set; }

        /// <summary>
        /// The payload: a struct, the data bytes or text, as each event says.
        /// </summary>
        public object obj { get; set; }

        public object tag { get; set; }
        public object tag2 { get; set; }

        /// <summary>
        /// Status version (sInfo_status.Version or sInfo_status_v1.Version).
        /// </summary>
        public object ver { get; set; }

        /// <summary>
        /// The port the message came from (a mobile device's message port).
        /// </summary>
        public int port { get; set; }
    }
}
