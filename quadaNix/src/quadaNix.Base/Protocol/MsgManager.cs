using System;
using System.Net;
using System.Windows.Threading;
using quadaNix.Protocol.TagDataAnalysis;

namespace quadaNix.Protocol
{
    /// <summary>
    /// 设备消息管理: one per device. Turns the device's reports into events, raised on the
    /// dispatcher it was started on.
    /// </summary>
    public partial class MsgManager
    {
        /// <summary>
        /// Most level packets the run-time panel can hold, and the largest packet.
        /// </summary>
        public const int LEVELPACKETS = 10;
        public const int LEVELPACKETSIZE = 1008;

        private Dispatcher dispatcher;

        /// <summary>
        /// When the device last sent anything (its heartbeat).
        /// </summary>
        public DateTime LastRecived { get; private set; }

        /// <summary>The device accepted the login.</summary>
        public event EventHandler<NetEventArgs> DevLoginRes;
        /// <summary>Full status: ver is the version text, obj the sInfo_status or sInfo_status_v1.</summary>
        public event EventHandler<NetEventArgs> AllInfoGetted;
        /// <summary>One level packet: tag = packet count, tag2 = packet index, obj = its bytes.</summary>
        public event EventHandler<NetEventArgs> LevelReported;
        /// <summary>Every meter to one value: tag = the value (float).</summary>
        public event EventHandler<NetEventArgs> LevelReportedByVal;
        /// <summary>A parameter changed on the device: obj = its cmd_data bytes.</summary>
        public event EventHandler<NetEventArgs> ProcParamSetted;
        /// <summary>Main mixer routing: obj = tag_sMixer.</summary>
        public event EventHandler<NetEventArgs> MatrixInfoReportted;
        /// <summary>Video matrix: obj = tag_videoXixer.</summary>
        public event EventHandler<NetEventArgs> VideoMixerGetted;
        /// <summary>Conference host and microphones: obj = tag_hostMicInfo.</summary>
        public event EventHandler<NetEventArgs> HostMicInfoGetted;
        /// <summary>The device loaded a scene.</summary>
        public event EventHandler<NetEventArgs> NotifyGetSence;
        /// <summary>Channel groups: obj = the bytes of tag_group or tag_group_bd.</summary>
        public event EventHandler<NetEventArgs> GroupSetRes;
        /// <summary>The groups were applied (NotifyMsg_GroupSetted).</summary>
        public event EventHandler<NetEventArgs> GroupSetted;
        /// <summary>The routing was applied (NotfyMatrixInfoGetted).</summary>
        public event EventHandler<NetEventArgs> MatrixInfoGetted;
        /// <summary>A crosspoint changed on the device: tag = input, tag2 = output, obj = on.</summary>
        public event EventHandler<NetEventArgs> MatrixValueChanged;
        /// <summary>The selected input channel changed: tag = its index.</summary>
        public event EventHandler<NetEventArgs> CurrentInputChanChanged;
        /// <summary>The selected output channel changed: tag = its index.</summary>
        public event EventHandler<NetEventArgs> CurrentOutputChanChanged;

        /// <summary>Main mixer and groups of a device: obj = tag_setup.</summary>
        public static event EventHandler<NetEventArgs> ProcParamGetted;
        /// <summary>Crosspoint gains as text: obj = "group-start-end#output#gain#...".</summary>
        public static event EventHandler<NetEventArgs> GetMixGain;

        /// <summary>
        /// Events are raised on this dispatcher from now on.
        /// </summary>
        public void Start(Dispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        public void NotifyLevelReportedByVal(float val)
        {
            LevelReportedByVal?.Invoke(this, new NetEventArgs { tag = val });
        }

        public void NotifyMsg_GroupSetted(NetEventArgs e)
        {
            GroupSetted?.Invoke(this, e);
        }

        public void NotfyMatrixInfoGetted()
        {
            MatrixInfoGetted?.Invoke(this, new NetEventArgs());
        }

        public void NotifyMatrixValueChanged(int input, int output, bool on)
        {
            MatrixValueChanged?.Invoke(this, new NetEventArgs { tag = input, tag2 = output, obj = on });
        }

        public void NotifyCurrentInputChanChanged(int index)
        {
            CurrentInputChanChanged?.Invoke(this, new NetEventArgs { tag = index });
        }

        public void NotifyCurrentOutputChanChanged(int index)
        {
            CurrentOutputChanChanged?.Invoke(this, new NetEventArgs { tag = index });
        }

        internal void ReciveMixGain(IPAddress ip, string text)
        {
            LastRecived = DateTime.Now;
            NetEventArgs e = new NetEventArgs { IP = ip, obj = text };
            Post(() => GetMixGain?.Invoke(this, e));
        }

        /// <summary>
        /// Raises the event of one report; a report whose data does not fit its layout is dropped.
        /// </summary>
        internal void Recive(IPAddress ip, MsgData msg)
        {
            LastRecived = DateTime.Now;
            byte[] data = msg.data;
            NetEventArgs e = new NetEventArgs { IP = ip, obj = data };
            switch (msg.messageType)
            {
                case MsgType.MSG_LOGIN_RES:
                    Post(() => DevLoginRes?.Invoke(this, e));
                    break;
                case MsgType.MSG_ALLINFO:
                    string version;
                    e.obj = TagData.Status(data, out version);
                    e.ver = version;
                    if (e.obj != null)
                    {
                        Post(() => AllInfoGetted?.Invoke(this, e));
                    }
                    break;
                case MsgType.MSG_SET_DEVPARAM_RES:
                    // dsp, field and at least one value.
                    if (data.Length >= 6)
                    {
                        Post(() => ProcParamSetted?.Invoke(this, e));
                    }
                    break;
                case MsgType.MSG_LEVEL:
                    // [count][index][packet]: a full report is count packets, none larger than
                    // LEVELPACKETSIZE.
                    if (data.Length > 2 && data[1] < data[0] && data[0] <= LEVELPACKETS && data.Length - 2 <= LEVELPACKETSIZE)
                    {
                        byte[] packet = new byte[data.Length - 2];
                        Array.Copy(data, 2, packet, 0, packet.Length);
                        e.tag = (int)data[0];
                        e.tag2 = (int)data[1];
                        e.obj = packet;
                        Post(() => LevelReported?.Invoke(this, e));
                    }
                    break;
                case MsgType.MSG_SCENE_CHANGED:
                    Post(() => NotifyGetSence?.Invoke(this, e));
                    break;
                case MsgType.MSG_GROUP:
                    Post(() => GroupSetRes?.Invoke(this, e));
                    break;
                case MsgType.MSG_SETUP:
                case MsgType.MSG_HOSTMIC:
                case MsgType.MSG_VIDEOMIXER:
                case MsgType.MSG_MIXER_INFO:
                    e.obj = DataPack.ToStruct(data, TagData.StructType(msg.messageType));
                    if (e.obj != null)
                    {
                        Post(() => ReportEvent(msg.messageType)?.Invoke(this, e));
                    }
                    break;
            }
        }

        private EventHandler<NetEventArgs> ReportEvent(MsgType type)
        {
            switch (type)
            {
                case MsgType.MSG_SETUP:
                    return ProcParamGetted;
                case MsgType.MSG_HOSTMIC:
                    return HostMicInfoGetted;
                case MsgType.MSG_VIDEOMIXER:
                    return VideoMixerGetted;
                default:
                    return MatrixInfoReportted;
            }
        }

        private void Post(Action action)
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
