using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using quadaNix.Common;
using quadaNix.Config;
using quadaNix.Protocol.DataStructs;

namespace quadaNix.Protocol
{
    /// <summary>
    /// 命令管理: the requests to the devices (MsgType says what each carries and what answers
    /// it). A non-empty tag is the serial port name the device is connected on; without one the
    /// request goes by UDP to the device's port.
    /// </summary>
    public static class CmdManager
    {
        /// <summary>
        /// Asks every DSP device for its info: to the search address from every network card,
        /// and on every serial port of the settings.
        /// </summary>
        public static void SearchNetDevices()
        {
            Search(MsgType.MSG_SEARCH_DEV, ConfigBase.Protocol.DevicePort);
            SerialCollection.SendAll(new MsgData { messageType = MsgType.MSG_SEARCH_DEV }.ToCmdBytes());
        }

        public static void GetDeviceInfo(IPAddress ip)
        {
            Send(ip, MsgType.MSG_SEARCH_DEV, null, null);
        }

        public static void LoginDev(IPAddress ip)
        {
            Send(ip, MsgType.MSG_LOGIN, null, null);
        }

        public static void GetAllInfoV2(IPAddress ip)
        {
            Send(ip, MsgType.MSG_GET_ALLINFO, null, null);
        }

        public static void StartLevelNotify(IPAddress ip, string tag)
        {
            Send(ip, MsgType.MSG_START_LEVEL, null, tag);
        }

        /// <summary>
        /// Sets a parameter: data is the cmd_data bytes.
        /// </summary>
        public static void SetDspParam(IPAddress ip, byte[] data, string tag)
        {
            Send(ip, MsgType.MSG_SET_DEVPARAM, data, tag);
        }

        /// <summary>
        /// Sends the bytes as they are: a finished frame, or text such as "group-0-7#2".
        /// </summary>
        public static void SendDataToDevice(IPAddress ip, byte[] data)
        {
            SendBytes(ip, data, ConfigBase.Protocol.DevicePort);
        }

        public static void LoadSence(IPAddress ip, int scene, string tag)
        {
            Send(ip, MsgType.MSG_LOAD_SCENE, BitConverter.GetBytes((short)scene), tag);
        }

        public static void SaveSence(IPAddress ip, int scene, string tag)
        {
            Send(ip, MsgType.MSG_SAVE_SCENE, BitConverter.GetBytes((short)scene), tag);
        }

        public static void SetCheckMixerData(IPAddress ip, tag_sMixer mixer)
        {
            Send(ip, MsgType.MSG_SET_MIXER, DataPack.ToBytes(mixer), null);
        }

        /// <summary>
        /// Starts or stops the meter reports of one module.
        /// </summary>
        public static void SubsMeter(IPAddress ip, string moduleId, bool on)
        {
            byte[] id = Encoding.UTF8.GetBytes(moduleId);
            byte[] data = new byte[id.Length + 1];
            data[0] = (byte)(on ? 1 : 0);
            id.CopyTo(data, 1);
            Send(ip, MsgType.MSG_SUBS_METER, data, null);
        }

        /// <summary>
        /// Asks every mobile device for its info, to the search address from every network card.
        /// </summary>
        public static void SearchNetMobleDevices()
        {
            Search(MsgType.MSG_SEARCH_MOBILE, ConfigBase.Protocol.MobilePort);
        }

        public static void GetMobleDevice(IPAddress ip)
        {
            SendBytes(ip, new MsgData { messageType = MsgType.MSG_SEARCH_MOBILE }.ToCmdBytes(), ConfigBase.Protocol.MobilePort);
        }

        /// <summary>
        /// Heartbeat; the device echoes it.
        /// </summary>
        public static void SendPuls(IPAddress ip, string tag)
        {
            Send(ip, MsgType.MSG_PULS, null, tag);
        }

        private static void Search(MsgType type, int port)
        {
            byte[] frame = new MsgData { messageType = type }.ToCmdBytes();
            lock (UDPCollection.ListMultiNet)
            {
                if (UDPCollection.ListMultiNet.Count == 0)
                {
                    UDPCollection.GetMultiNetIp();
                }
                foreach (UDPSingle udp in UDPCollection.ListMultiNet)
                {
                    Send(udp, frame, port);
                }
            }
        }

        private static void Send(IPAddress ip, MsgType type, byte[] data, string tag)
        {
            byte[] frame = new MsgData { messageType = type, data = data }.ToCmdBytes();
            if (string.IsNullOrEmpty(tag))
            {
                SendBytes(ip, frame, ConfigBase.Protocol.DevicePort);
            }
            else
            {
                SerialCollection.Send(tag, frame);
            }
        }

        private static void SendBytes(IPAddress ip, byte[] bytes, int port)
        {
            Send(UDPCollection.GetUDP(ip), bytes, port);
        }

        private static void Send(UDPSingle udp, byte[] bytes, int port)
        {
            try
            {
                udp.Send(bytes, port);
            }
            catch (SocketException ex)
            {
                // No route to the device now: the request is lost, as a lost datagram would be.
                LogHelper.WriteLog("发送失败: " + ex.Message);
            }
        }
    }
}
