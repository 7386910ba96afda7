using System;
using System.Net;
using System.Text;
using System.Windows.Threading;
using quadaNix.Protocol.TagDataAnalysis;

namespace quadaNix.Protocol
{
    /// <summary>
    /// 公共消息管理: sorts every message received. Search answers are raised here, text and
    /// frames from a device go to that device's MsgManager; anything else is dropped.
    /// </summary>
    public static class CommonMsgManager
    {
        private static Dispatcher dispatcher;

        /// <summary>
        /// A device answered a search: obj is devInfo (DSP device) or mobile_devInfo (mobile
        /// device), port the port it answered from; the sender is the serial port name when it
        /// answered on a serial port, else null.
        /// </summary>
        public static event EventHandler<NetEventArgs> DevicesGetted;

        /// <summary>
        /// A preset button asked to save the current scenes.
        /// </summary>
        public static event EventHandler<NetEventArgs> BtnSavePresetClicked;

        /// <summary>
        /// A scene was chosen on the panel for the device IP.
        /// </summary>
        public static event EventHandler<NetEventArgs> SenceChanged;

        /// <summary>
        /// The custom command information is wanted again (IP given, or null for all devices).
        /// </summary>
        public static event EventHandler<NetEventArgs> GetCmdInfoREQ;

        /// <summary>
        /// DevicesGetted is raised on this dispatcher from now on.
        /// </summary>
        public static void Start(Dispatcher dispatcher)
        {
            CommonMsgManager.dispatcher = dispatcher;
        }

        public static void NotifyBtnSavePresetClicked()
        {
            BtnSavePresetClicked?.Invoke(null, new NetEventArgs());
        }

        public static void NotifySenceChanged(IPAddress ip)
        {
            SenceChanged?.Invoke(null, new NetEventArgs { IP = ip });
        }

        public static void NotfyGetCmdInfoREQ(NetEventArgs e)
        {
            GetCmdInfoREQ?.Invoke(null, e);
        }

        /// <summary>
        /// One datagram (or serial frame) from a device; conTag is the serial port name or null.
        /// </summary>
        internal static void Recive(IPEndPoint from, byte[] data, string conTag)
        {
            MsgManager manager;
            lock (HelperCollection.DicMsgManager)
            {
                HelperCollection.DicMsgManager.TryGetValue(from.Address, out manager);
            }
            if (data.Length > 6 && Encoding.ASCII.GetString(data, 0, 6) == "group-")
            {
                manager?.ReciveMixGain(from.Address, Encoding.UTF8.GetString(data));
                return;
            }
            MsgData msg = MsgData.FromBytes(data);
            if (msg == null)
            {
                return;
            }
            if (msg.messageType == MsgType.MSG_DEVINFO || msg.messageType == MsgType.MSG_MOBILE_DEVINFO)
            {
                object info = DataPack.ToStruct(msg.data, TagData.StructType(msg.messageType));
                if (info != null)
                {
                    NetEventArgs e = new NetEventArgs { IP = from.Address, obj = info, port = from.Port };
                    Post(() => DevicesGetted?.Invoke(conTag, e));
                }
                return;
            }
            manager?.Recive(from.Address, msg);
        }

        private static void Post(Action action)
        {
            if (dispatcher == null)
            {
                action();
            }
            else
            {
                dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
            }
        }
    }
}
