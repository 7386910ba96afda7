using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using quadaNix.Common;
using quadaNix.Protocol;
using quadaNix.Protocol.DataStructs;
using SimpleMvvmToolkit;

namespace quadaNix.Main.Models
{
    /// <summary>
    /// 移动设备: a mobile device found by a search, to which the editor sends the project.
    /// </summary>
    public class UpgrageDevice : ViewModelBase<UpgrageDevice>
    {
        private bool isSelected;

        public UpgrageDevice(mobile_devInfo info)
        {
            IPAddr = new IPAddress(info.ipaddr);
            Name = DataConvert.BytesToUTF8(info.name);
            DevicePlatform = info.platform;
            DeviceType = info.idom;
            Width = info.width;
            Height = info.height;
            Density = info.density;
        }

        public IPAddress IPAddr { get; set; }

        /// <summary>
        /// The device's message port (the port its search answer came from), where the project
        /// goes over TCP.
        /// </summary>
        public int MsgPort { get; set; }
        public string Name { get; set; }
        public Enum_DevicePlatform DevicePlatform { get; set; }
        public Enum_DeviceIdom DeviceType { get; set; }

        /// <summary>
        /// Screen in pixels and its density (pixels per page unit).
        /// </summary>
        public int Width { get; set; }
        public int Height { get; set; }
        public float Density { get; set; }

        /// <summary>
        /// Chosen in the send list.
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                NotifyPropertyChanged(m => m.IsSelected);
            }
        }

        /// <summary>
        /// Sends the project the editor prepared (UserEdit.CommonData.UpgradeData, filled by
        /// SyncToMobile) in the background.
        /// </summary>
        public void StartUpgrade()
        {
            StartUpgrade(EditorUpgradeData());
        }

        /// <summary>
        /// Sends the bytes to the device's message port as one MSG_UPGRADE frame over TCP and
        /// waits for its MSG_UPGRADE_RES; a failure is logged.
        /// </summary>
        public Task StartUpgrade(byte[] data)
        {
            return Task.Run(() =>
            {
                try
                {
                    using (TcpClient client = new TcpClient())
                    {
                        client.Connect(IPAddr, MsgPort);
                        NetworkStream stream = client.GetStream();
                        byte[] frame = new MsgData { messageType = MsgType.MSG_UPGRADE, data = data }.ToCmdBytes();
                        stream.Write(frame, 0, frame.Length);
                        byte[] reply = new byte[MsgData.HEADLENGTH + 1];
                        int read = 0, n;
                        while (read < reply.Length && (n = stream.Read(reply, read, reply.Length - read)) > 0)
                        {
                            read += n;
                        }
                        MsgData res = MsgData.FromBytes(reply);
                        if (res == null || res.messageType != MsgType.MSG_UPGRADE_RES || res.data[0] != 1)
                        {
                            LogHelper.WriteLog("移动设备 " + IPAddr + " 未确认工程数据");
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("移动设备 " + IPAddr + " 发送失败: " + ex.Message);
                }
            });
        }

        /// <summary>
        /// UserEdit.CommonData.UpgradeData of the editor, the program that loads this library;
        /// this library cannot name it, so it is read by name.
        /// </summary>
        private static byte[] EditorUpgradeData()
        {
            Type commonData = Assembly.GetEntryAssembly().GetType("UserEdit.CommonData");
            return commonData == null ? null : commonData.GetField("UpgradeData").GetValue(null) as byte[];
        }
    }
}
