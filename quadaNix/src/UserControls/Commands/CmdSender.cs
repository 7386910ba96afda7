using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 命令发送: sends the custom commands of a button.
    /// </summary>
    public static class CmdSender
    {
        /// <summary>
        /// Serial ports are opened at 9600 baud, 8 data bits, no parity, one stop bit.
        /// </summary>
        private const int BaudRate = 9600;

        /// <summary>
        /// Sends, in list order, each command whose action type is the given action: each one
        /// waits its DelayTime after the one before it went out. The commands are taken as they are
        /// now and sent on a pool thread; one that cannot go out (no listener, bad hex text, no
        /// such port) is skipped and the rest still go. The task ends after the last.
        /// </summary>
        public static Task Send(IEnumerable<CustomCmd> cmds, EnumCommandActionType action)
        {
            List<CustomCmd> due = cmds.Where(c => c.CmdActionType == action).Select(c => c.Clone()).ToList();
            return Task.Run(async () =>
            {
                foreach (CustomCmd cmd in due)
                {
                    await Task.Delay(Math.Max(0, cmd.DelayTime));
                    try
                    {
                        Send(cmd);
                    }
                    catch (Exception)
                    {
                        // The failed command is dropped; the chain goes on with the next one.
                    }
                }
            });
        }

        private static void Send(CustomCmd cmd)
        {
            byte[] data = GetData(cmd);
            switch (cmd.CMDType)
            {
                case EnumProtocolType.UDP:
                    using (UdpClient udp = new UdpClient())
                    {
                        // The check button's default address is the broadcast address.
                        udp.EnableBroadcast = true;
                        udp.Send(data, data.Length, cmd.IPAddr, cmd.Port.Value);
                    }
                    break;
                case EnumProtocolType.TCP:
                    using (TcpClient tcp = new TcpClient())
                    {
                        tcp.Connect(cmd.IPAddr, cmd.Port.Value);
                        tcp.GetStream().Write(data, 0, data.Length);
                    }
                    break;
                default:
                    using (SerialPort serial = new SerialPort(cmd.IPAddr, BaudRate))
                    {
                        serial.Open();
                        serial.Write(data, 0, data.Length);
                    }
                    break;
            }
        }

        /// <summary>
        /// The bytes of the command text: ASCII characters, or hex pairs such as "A5 01 ff".
        /// </summary>
        private static byte[] GetData(CustomCmd cmd)
        {
            string text = cmd.CMD ?? string.Empty;
            if (cmd.CmdCode == EnumCode.ASCII)
            {
                return Encoding.ASCII.GetBytes(text);
            }
            string hex = new string(text.Where(c => !char.IsWhiteSpace(c)).ToArray());
            if (hex.Length % 2 != 0)
            {
                throw new FormatException("odd number of hex digits");
            }
            byte[] data = new byte[hex.Length / 2];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            }
            return data;
        }
    }
}
