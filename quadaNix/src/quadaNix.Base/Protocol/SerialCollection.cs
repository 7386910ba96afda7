using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Net;
using quadaNix.Config;

namespace quadaNix.Protocol
{
    /// <summary>
    /// 串口表: the serial ports of the settings. Frames go out as on UDP; frames coming in are
    /// handed to CommonMsgManager with address 0.0.0.0 and the port name as connection tag.
    /// </summary>
    public static class SerialCollection
    {
        private static Dictionary<string, SerialPort> ports;
        private static readonly Dictionary<string, List<byte>> buffers = new Dictionary<string, List<byte>>();

        /// <summary>
        /// Sends to every serial port of the settings (a search).
        /// </summary>
        public static void SendAll(byte[] frame)
        {
            foreach (string name in Ports().Keys)
            {
                Send(name, frame);
            }
        }

        /// <summary>
        /// Sends to the named port; a port that cannot be written is skipped.
        /// </summary>
        public static void Send(string name, byte[] frame)
        {
            SerialPort port;
            if (Ports().TryGetValue(name, out port) && port.IsOpen)
            {
                port.Write(frame, 0, frame.Length);
            }
        }

        private static Dictionary<string, SerialPort> Ports()
        {
            lock (buffers)
            {
                if (ports == null)
                {
                    ports = new Dictionary<string, SerialPort>();
                    foreach (string name in ConfigBase.Protocol.SerialPorts)
                    {
                        SerialPort port = new SerialPort(name, ConfigBase.Protocol.SerialBaudRate);
                        buffers[name] = new List<byte>();
                        port.DataReceived += Port_DataReceived;
                        try
                        {
                            port.Open();
                        }
                        catch (Exception)
                        {
                            // A port in use or absent stays closed.
                        }
                        ports.Add(name, port);
                    }
                }
                return ports;
            }
        }

        private static void Port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            SerialPort port = (SerialPort)sender;
            byte[] data = new byte[port.BytesToRead];
            port.Read(data, 0, data.Length);
            List<byte> buffer = buffers[port.PortName];
            buffer.AddRange(data);
            // A frame starts with the sync byte and is header plus its data length long.
            while (buffer.Count >= MsgData.HEADLENGTH)
            {
                if (buffer[0] != MsgData.SYNC)
                {
                    buffer.RemoveAt(0);
                    continue;
                }
                int length = MsgData.HEADLENGTH + BitConverter.ToInt32(buffer.GetRange(4, 4).ToArray(), 0);
                if (length < MsgData.HEADLENGTH)
                {
                    buffer.RemoveAt(0);
                    continue;
                }
                if (buffer.Count < length)
                {
                    break;
                }
                byte[] frame = buffer.GetRange(0, length).ToArray();
                buffer.RemoveRange(0, length);
                CommonMsgManager.Recive(new IPEndPoint(IPAddress.Any, 0), frame, port.PortName);
            }
        }
    }
}
