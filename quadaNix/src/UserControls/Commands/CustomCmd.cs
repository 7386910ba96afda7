using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 自定义命令: a command a button sends to equipment of its own: the text (HEX bytes or ASCII
    /// characters), how it goes out (UDP or TCP to IPAddr:Port, or the serial port IPAddr names),
    /// the button action it is sent on, and the milliseconds it waits first.
    /// </summary>
    public class CustomCmd : INotifyPropertyChanged
    {
        private string cmd;
        private EnumCode cmdCode;
        private EnumProtocolType cmdType;
        private EnumCommandActionType cmdActionType;
        private int delayTime;
        private int? port;
        private string ipAddr;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 命令内容: hex byte pairs (spaces allowed) or ASCII text.
        /// </summary>
        public string CMD
        {
            get { return cmd; }
            set { Set(ref cmd, value); }
        }

        public EnumCode CmdCode
        {
            get { return cmdCode; }
            set { Set(ref cmdCode, value); }
        }

        public EnumProtocolType CMDType
        {
            get { return cmdType; }
            set { Set(ref cmdType, value); }
        }

        public EnumCommandActionType CmdActionType
        {
            get { return cmdActionType; }
            set { Set(ref cmdActionType, value); }
        }

        /// <summary>
        /// 延时 (ms) before the command goes out.
        /// </summary>
        public int DelayTime
        {
            get { return delayTime; }
            set { Set(ref delayTime, value); }
        }

        /// <summary>
        /// 端口 of a UDP or TCP command; none for a serial port.
        /// </summary>
        public int? Port
        {
            get { return port; }
            set { Set(ref port, value); }
        }

        /// <summary>
        /// 地址: the IP address, or the serial port name (e.g. COM3) of a serial command.
        /// </summary>
        public string IPAddr
        {
            get { return ipAddr; }
            set { Set(ref ipAddr, value); }
        }

        public CustomCmd Clone()
        {
            CustomCmd copy = new CustomCmd();
            copy.SetData(this);
            return copy;
        }

        /// <summary>
        /// Takes every value of the source.
        /// </summary>
        public void SetData(CustomCmd source)
        {
            CMD = source.CMD;
            CmdCode = source.CmdCode;
            CMDType = source.CMDType;
            CmdActionType = source.CmdActionType;
            DelayTime = source.DelayTime;
            Port = source.Port;
            IPAddr = source.IPAddr;
        }

        /// <summary>
        /// Whether the other is a command with the same values.
        /// </summary>
        public bool IsEqual(object other)
        {
            CustomCmd o = other as CustomCmd;
            return o != null && o.CMD == CMD && o.CmdCode == CmdCode && o.CMDType == CMDType && o.CmdActionType == CmdActionType
                && o.DelayTime == DelayTime && o.Port == Port && o.IPAddr == IPAddr;
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
