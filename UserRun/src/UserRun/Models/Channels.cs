using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using quadaNix.Common;
using quadaNix.Config;
using quadaNix.Protocol;
using quadaNix.Protocol.ProtocolStructs;

namespace UserRun.Models
{
    /// <summary>
    /// 通道: one input or output channel of a device. The N_ values are its device fields
    /// (gains in hundredths of a dB); the properties are what the page controls bind to, gains
    /// in dB.
    /// </summary>
    public abstract class ChanBase : NotifyData, INotifyPropertyChanged
    {
        [Compile(StructFieldIndex = 1u, DisplayDecimalOffset = 100, ObjectFileName = "增益", ObjectFileName_En = "Gain")]
        public NotifyValue<int> N_Gain = new NotifyValue<int>();
        [Compile(StructFieldIndex = 2u, ObjectFileName = "静音", ObjectFileName_En = "Mute")]
        public NotifyValue<bool> N_Mute = new NotifyValue<bool>();
        [Compile(StructFieldIndex = 4u, DisplayDecimalOffset = 100, ObjectFileName = "最大增益", ObjectFileName_En = "Max gain")]
        public NotifyValue<int> N_MaxGain = new NotifyValue<int>();
        [Compile(StructFieldIndex = 5u, DisplayDecimalOffset = 100, ObjectFileName = "最小增益", ObjectFileName_En = "Min gain")]
        public NotifyValue<int> N_MinGain = new NotifyValue<int>();
        [Compile(StructFieldIndex = 6u, ObjectFileName = "幻象电源", ObjectFileName_En = "Phantom")]
        public NotifyValue<bool> N_Phantom = new NotifyValue<bool>();
        [Compile(StructFieldIndex = 9u, ObjectFileName = "反相", ObjectFileName_En = "Phase")]
        public NotifyValue<bool> N_Phase = new NotifyValue<bool>();

        private float level = -12000;

        /// <summary>
        /// LinkVisible as a number, so the models name no Visibility in their data.
        /// </summary>
        private int linkVisible;

        protected ChanBase()
        {
            GroupIndex = -1;
            Watch(N_Gain, "Gain");
            Watch(N_Mute, "Mute");
            Watch(N_MaxGain, "MaxGain");
            Watch(N_MinGain, "MinGain");
            Watch(N_Phantom, "Phantom");
            Watch(N_Phase, "Phase");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The channel's gain or mute was changed on this side (obj "gain" or "mute"), so its
        /// group follows.
        /// </summary>
        public event EventHandler<NetEventArgs> GroupDataChanged;

        public int ChanIndex { get; set; }

        /// <summary>
        /// The group the channel is in; -1 for none.
        /// </summary>
        public int GroupIndex { get; set; }

        public abstract string ChanName { get; set; }
        public abstract bool Link { get; set; }

        public float Gain
        {
            get { return N_Gain.Value / 100f; }
            set
            {
                int gain = (int)Math.Round(value * 100);
                if (N_Gain.Value != gain)
                {
                    N_Gain.Value = gain;
                    OnGroupDataChanged("gain");
                }
            }
        }

        public bool Mute
        {
            get { return N_Mute.Value; }
            set
            {
                if (N_Mute.Value != value)
                {
                    N_Mute.Value = value;
                    OnGroupDataChanged("mute");
                }
            }
        }

        public float MaxGain
        {
            get { return N_MaxGain.Value / 100f; }
            set { N_MaxGain.Value = (int)Math.Round(value * 100); }
        }

        public float MinGain
        {
            get { return N_MinGain.Value / 100f; }
            set { N_MinGain.Value = (int)Math.Round(value * 100); }
        }

        public bool Phantom
        {
            get { return N_Phantom.Value; }
            set { N_Phantom.Value = value; }
        }

        public bool Phase
        {
            get { return N_Phase.Value; }
            set { N_Phase.Value = value; }
        }

        /// <summary>
        /// 电平, hundredths of a dB (-12000 = no signal).
        /// </summary>
        public float Level
        {
            get { return level; }
            set
            {
                level = value;
                OnPropertyChanged("Level");
            }
        }

        public Visibility LinkVisible
        {
            get { return (Visibility)linkVisible; }
            set
            {
                linkVisible = (int)value;
                OnPropertyChanged("LinkVisible");
            }
        }

        /// <summary>
        /// The values of a channel status from the device.
        /// </summary>
        public override void FillParams(object Aud_struct)
        {
            chan_status status = (chan_status)Aud_struct;
            ChanName = DataConvert.BytesToUTF8(status.name);
            Link = status.link == 1;
            N_Gain.Value = status.gain;
            N_Mute.Value = status.mute == 1;
            N_MaxGain.Value = status.maxgain;
            N_MinGain.Value = status.mingain;
        }

        /// <summary>
        /// The channel status the device holds for these values.
        /// </summary>
        public override object FillAudioStruct()
        {
            return new chan_status
            {
                name = Encoding.UTF8.GetBytes(ChanName ?? string.Empty),
                link = (short)(Link ? 1 : 0),
                gain = (short)N_Gain.Value,
                mute = (short)(N_Mute.Value ? 1 : 0),
                maxgain = (short)N_MaxGain.Value,
                mingain = (short)N_MinGain.Value
            };
        }

        /// <summary>
        /// A device channel as it starts: 0 dB within -72..+12 dB, nothing on, no name.
        /// </summary>
        public override void ResetParam()
        {
            ChanName = string.Empty;
            Link = false;
            N_Gain.Value = 0;
            N_Mute.Value = false;
            N_MaxGain.Value = 1200;
            N_MinGain.Value = -7200;
            N_Phantom.Value = false;
            N_Phase.Value = false;
        }

        protected void Watch(INotifyValue value, string propertyName)
        {
            value.PropertyChanged += (sender, e) => OnPropertyChanged(propertyName);
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Only a change made on this side (the device's ParamManager is not applying device data)
        /// is one the group follows.
        /// </summary>
        private void OnGroupDataChanged(string kind)
        {
            ParamManager manager;
            if (ParamManagerCollection.DicParamManager.TryGetValue(DevIP, out manager) && manager.IsChangeBySelf)
            {
                GroupDataChanged?.Invoke(this, new NetEventArgs { IP = DevIP, obj = kind });
            }
        }
    }

    /// <summary>
    /// 输入通道 (input source fields 8 name, 11 link).
    /// </summary>
    public class ChanInput : ChanBase
    {
        [Compile(StructFieldIndex = 8u, ObjectFileName = "通道名称", ObjectFileName_En = "Name")]
        public NotifyValue<string> N_Name = new NotifyValue<string>(string.Empty);
        [Compile(StructFieldIndex = 11u, ObjectFileName = "立体声联动", ObjectFileName_En = "Link")]
        public NotifyValue<bool> N_Link = new NotifyValue<bool>();

        public ChanInput()
        {
            Watch(N_Name, "ChanName");
            Watch(N_Link, "Link");
            ResetParam();
        }

        public override string ChanName
        {
            get { return N_Name.Value; }
            set { N_Name.Value = value; }
        }

        public override bool Link
        {
            get { return N_Link.Value; }
            set { N_Link.Value = value; }
        }

        /// <summary>
        /// True while the input carries the test sine wave: its meter keeps its level when the
        /// device goes offline.
        /// </summary>
        public bool SinWave { get; set; }
    }

    /// <summary>
    /// 输出通道 (output source fields 3 name, 7 link).
    /// </summary>
    public class ChanOutput : ChanBase
    {
        [Compile(StructFieldIndex = 3u, ObjectFileName = "通道名称", ObjectFileName_En = "Name")]
        public NotifyValue<string> N_Name = new NotifyValue<string>(string.Empty);
        [Compile(StructFieldIndex = 7u, ObjectFileName = "立体声联动", ObjectFileName_En = "Link")]
        public NotifyValue<bool> N_Link = new NotifyValue<bool>();

        public ChanOutput()
        {
            Watch(N_Name, "ChanName");
            Watch(N_Link, "Link");
            ResetParam();
        }

        public override string ChanName
        {
            get { return N_Name.Value; }
            set { N_Name.Value = value; }
        }

        public override bool Link
        {
            get { return N_Link.Value; }
            set { N_Link.Value = value; }
        }
    }

    /// <summary>
    /// 信号源: the input channels of a device, one per input it has when the module is made.
    /// </summary>
    public class InputSource : BaseParam
    {
        public InputSource()
        {
            ChanInputList = new ObservableCollection<ChanInput>();
        }

        [Compile]
        public ObservableCollection<ChanInput> ChanInputList { get; private set; }

        public override void InitParam()
        {
            for (int i = 0; i < DSPParamConfigCollection.DicDSPParamConfig[DevIP].TOTALINPUTNUM; i++)
            {
                ChanInputList.Add(new ChanInput { DevIP = DevIP, ChanIndex = i });
            }
        }

        /// <summary>
        /// The input channel statuses from the device (chan_status[]).
        /// </summary>
        public override void FillParams(object Aud_struct)
        {
            chan_status[] status = (chan_status[])Aud_struct;
            for (int i = 0; i < status.Length && i < ChanInputList.Count; i++)
            {
                ChanInputList[i].FillParams(status[i]);
            }
        }

        public override object FillAudioStruct()
        {
            return ChanInputList.Select(c => (chan_status)c.FillAudioStruct()).ToArray();
        }

        public override void ResetParam()
        {
            foreach (ChanInput chan in ChanInputList)
            {
                chan.ResetParam();
            }
        }
    }

    /// <summary>
    /// 输出通道: the output channels of a device, one per output it has when the module is made.
    /// </summary>
    public class OutputSource : BaseParam
    {
        public OutputSource()
        {
            ChanOutputList = new ObservableCollection<ChanOutput>();
        }

        [Compile]
        public ObservableCollection<ChanOutput> ChanOutputList { get; private set; }

        public override void InitParam()
        {
            for (int i = 0; i < DSPParamConfigCollection.DicDSPParamConfig[DevIP].TOTALOUTPUTNUM; i++)
            {
                ChanOutputList.Add(new ChanOutput { DevIP = DevIP, ChanIndex = i });
            }
        }

        /// <summary>
        /// The output channel statuses from the device (chan_status[]).
        /// </summary>
        public override void FillParams(object Aud_struct)
        {
            chan_status[] status = (chan_status[])Aud_struct;
            for (int i = 0; i < status.Length && i < ChanOutputList.Count; i++)
            {
                ChanOutputList[i].FillParams(status[i]);
            }
        }

        public override object FillAudioStruct()
        {
            return ChanOutputList.Select(c => (chan_status)c.FillAudioStruct()).ToArray();
        }

        public override void ResetParam()
        {
            foreach (ChanOutput chan in ChanOutputList)
            {
                chan.ResetParam();
            }
        }
    }
}
