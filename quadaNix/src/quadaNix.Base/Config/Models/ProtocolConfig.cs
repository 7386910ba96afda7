using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace quadaNix.Config.Models
{
    /// <summary>
    /// 通讯设置 (Protocol.json).
    /// </summary>
    public class ProtocolConfig
    {
        /// <summary>
        /// UDP port DSP devices listen on.
        /// </summary>
        public int DevicePort;

        /// <summary>
        /// UDP port mobile devices listen on for searches (each answers from its own message port).
        /// </summary>
        public int MobilePort;

        /// <summary>
        /// Where searches go: a broadcast address on a real network.
        /// </summary>
        public string SearchAddress;

        /// <summary>
        /// Milliseconds between heartbeats to an online device.
        /// </summary>
        public int PulsInterval;

        /// <summary>
        /// Milliseconds without any message after which an online device counts as offline.
        /// </summary>
        public int PulsTimeout;

        /// <summary>
        /// Serial ports (e.g. "COM3") that searches and commands with that connection tag use.
        /// </summary>
        public List<string> SerialPorts = new List<string>();

        /// <summary>
        /// Baud rate of those serial ports.
        /// </summary>
        public int SerialBaudRate;

        /// <summary>
        /// The settings in the file.
        /// </summary>
        public static ProtocolConfig Read(string fileName)
        {
            return JsonConvert.DeserializeObject<ProtocolConfig>(File.ReadAllText(fileName));
        }
    }
}
