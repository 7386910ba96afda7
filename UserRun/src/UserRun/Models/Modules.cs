using System.ComponentModel;
using quadaNix.Common;
using quadaNix.Config;
using quadaNix.Protocol.DataStructs;

namespace UserRun.Models
{
    /// <summary>
    /// 系统设置: the device's system mute (field 1).
    /// </summary>
    public class SystemSetting : BaseParam, INotifyPropertyChanged
    {
        [Compile(StructFieldIndex = 1u, ObjectFileName = "系统静音", ObjectFileName_En = "System mute")]
        public NotifyValue<bool> N_Mute;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool Mute
        {
            get { return N_Mute.Value; }
            set { N_Mute.Value = value; }
        }

        public override void InitParam()
        {
            N_Mute = new NotifyValue<bool>();
            N_Mute.PropertyChanged += (sender, e) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Mute"));
        }

        /// <summary>
        /// The status's system_mute (1 = on).
        /// </summary>
        public override void FillParams(object Aud_struct)
        {
            Mute = (int)Aud_struct == 1;
        }

        public override object FillAudioStruct()
        {
            return Mute ? 1 : 0;
        }

        public override void ResetParam()
        {
            Mute = false;
        }
    }

    /// <summary>
    /// 视频矩阵: on/off crosspoints [output, input] (field 1), addressed as the main mixer's:
    /// input | output &lt;&lt; 8.
    /// </summary>
    public class VideoMixer : BaseParam
    {
        [Compile(StructFieldIndex = 1u, ObjectFileName = "开关", ObjectFileName_En = "Active")]
        public NotifyValue<bool>[,] MixMatrix;

        /// <summary>
        /// The 64 outputs of tag_videoXixer by the mixer width of inputs, so crosspoint n is input
        /// n % width of output n / width.
        /// </summary>
        public override void InitParam()
        {
            MixMatrix = new NotifyValue<bool>[64, DSPParamConfigCollection.DicDSPParamConfig[DevIP].INITTOTALINPUTNUM_MIXER];
            for (int o = 0; o < MixMatrix.GetLength(0); o++)
            {
                for (int i = 0; i < MixMatrix.GetLength(1); i++)
                {
                    MixMatrix[o, i] = new NotifyValue<bool>();
                }
            }
        }

        /// <summary>
        /// The routing from the device (tag_videoXixer): input i is bit i % 16 of word i / 16.
        /// </summary>
        public override void FillParams(object Aud_struct)
        {
            tag_videoXixer mixer = (tag_videoXixer)Aud_struct;
            for (int o = 0; o < MixMatrix.GetLength(0); o++)
            {
                for (int i = 0; i < MixMatrix.GetLength(1); i++)
                {
                    MixMatrix[o, i].Value = MyConvert.UintGetBitValue(mixer.mixer_mask[o].input_mask[i / 16], i % 16);
                }
            }
        }

        public override object FillAudioStruct()
        {
            tag_videoXixer mixer = new tag_videoXixer { mixer_mask = mixer_intput_mask.NewArray(64) };
            for (int o = 0; o < MixMatrix.GetLength(0); o++)
            {
                for (int i = 0; i < MixMatrix.GetLength(1); i++)
                {
                    if (MixMatrix[o, i].Value)
                    {
                        mixer.mixer_mask[o].input_mask[i / 16] |= (ushort)(1 << (i % 16));
                    }
                }
            }
            return mixer;
        }

        /// <summary>
        /// Nothing routed.
        /// </summary>
        public override void ResetParam()
        {
            foreach (NotifyValue<bool> point in MixMatrix)
            {
                point.Value = false;
            }
        }
    }

    /// <summary>
    /// 输入均衡: a channel EQ module, its values numbered by section. The module list has none.
    /// </summary>
    public abstract class InEQ : BaseParam
    {
    }

    /// <summary>
    /// 输出均衡: an output EQ module, its values numbered by section. The module list has none.
    /// </summary>
    public abstract class OutEQ : BaseParam
    {
    }

    /// <summary>
    /// 回声消除参考选择: a crosspoint module addressed as the main mixer's. The module list has
    /// none.
    /// </summary>
    public abstract class AECSelector : BaseParam
    {
    }

    /// <summary>
    /// 电平表 of a device (ParamManager._Meter).
    /// </summary>
    public class Meter
    {
    }

    /// <summary>
    /// 通道页 (the pages of ParamManager's channel lists).
    /// </summary>
    public class PageData
    {
    }
}
