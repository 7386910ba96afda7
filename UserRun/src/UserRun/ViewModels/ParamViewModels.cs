using System.Net;
using UserRun.Models;

namespace UserRun.ViewModels
{
    public class InputViewModel
    {
        /// <summary>
        /// With no parameter manager for the address, a new empty InputSource is returned. It is
        /// not stored, so changes to it are lost.
        /// </summary>
        public static InputSource InputModel(IPAddress DevIP)
        {
            if (ParamManagerCollection.DicParamManager.ContainsKey(DevIP))
            {
                return (InputSource)ParamManagerCollection.DicParamManager[DevIP].DspParamDic[ClassFieldInfoEntity.INPUTPARAMKEY][0];
            }
            return new InputSource();
        }
    }

    public class MainMixerViewModel
    {
        /// <summary>
        /// The device's main mixer; a parameter manager must exist for the address.
        /// </summary>
        public static MainMixer MixerModel(IPAddress DevIP)
        {
            return (MainMixer)ParamManagerCollection.DicParamManager[DevIP].DspParamDic[MixerViewModel.MIXERINDEXKEY][0];
        }

        /// <summary>
        /// The device's video matrix; a parameter manager must exist for the address.
        /// </summary>
        public static VideoMixer VideoMixerModel(IPAddress DevIP)
        {
            return (VideoMixer)ParamManagerCollection.DicParamManager[DevIP].DspParamDic[MatrixViewModel.MATRIXINDEXKEY][0];
        }
    }

    public class MixerViewModel
    {
        /// <summary>
        /// The main mixer's module name.
        /// </summary>
        public const string MIXERINDEXKEY = "主混通道";
    }

    public class MatrixViewModel
    {
        /// <summary>
        /// The video matrix's module name.
        /// </summary>
        public const string MATRIXINDEXKEY = "视频矩阵";
    }

    /// <summary>
    /// The gain panel's copy of one crosspoint gain (hundredths of a dB).
    /// </summary>
    public class MixButtonGainViewModel : SimpleMvvmToolkit.ViewModelBase<MixButtonGainViewModel>
    {
        private short sendGain;

        public short SendGain
        {
            get { return sendGain; }
            set
            {
                sendGain = value;
                this.NotifyPropertyChanged(vm => vm.SendGain);
            }
        }
    }
}
