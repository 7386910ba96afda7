using System.ComponentModel;

namespace quadaNix.GFigure.Models.DSP
{
    /// <summary>
    /// 矩阵混音器: the model of a mixer module. Crosspoints on/off and their gains are indexed
    /// [input, output]; each input and output has a mute. Gains can be linked by column (one
    /// input) or by row (one output): a linked gain that changes carries the linked gains of its
    /// row and column along to the same value.
    /// </summary>
    public class MainMixer : BaseParam, IRouter
    {
        private readonly bool[,] gainLink;
        private bool following;

        public MainMixer()
        {
            int size = Router.ChannelCount + 1;
            MixMatrix = new NotifyValue<bool>[size, size];
            InputGain = new NotifyValue<float>[size, size];
            gainLink = new bool[size, size];
            InputMute = new NotifyValue<bool>[size];
            OutputMute = new NotifyValue<bool>[size];
            for (int i = 0; i < size; i++)
            {
                InputMute[i] = new NotifyValue<bool>();
                OutputMute[i] = new NotifyValue<bool>();
                for (int o = 0; o < size; o++)
                {
                    MixMatrix[i, o] = new NotifyValue<bool>();
                    InputGain[i, o] = new NotifyValue<float>();
                }
            }
        }

        public NotifyValue<bool>[,] MixMatrix { get; }

        /// <summary>
        /// 交叉点增益 (dB)
        /// </summary>
        public NotifyValue<float>[,] InputGain { get; }

        public NotifyValue<bool>[] InputMute { get; }

        public NotifyValue<bool>[] OutputMute { get; }

        /// <summary>
        /// 复位所有增益: every crosspoint gain back to 0 dB.
        /// </summary>
        public void resetAllGainsValue()
        {
            foreach (NotifyValue<float> gain in InputGain)
            {
                gain.Value = 0f;
            }
        }

        /// <summary>
        /// Links (true) or unlinks (false) every crosspoint gain.
        /// </summary>
        public void ToggleAll(bool linked)
        {
            for (int i = 0; i < gainLink.GetLength(0); i++)
            {
                for (int o = 0; o < gainLink.GetLength(1); o++)
                {
                    gainLink[i, o] = linked;
                }
            }
        }

        /// <summary>
        /// Links or unlinks the gains of one output (a row).
        /// </summary>
        public void ToggleRow(int outIndex, bool linked)
        {
            for (int i = 0; i < gainLink.GetLength(0); i++)
            {
                gainLink[i, outIndex] = linked;
            }
        }

        /// <summary>
        /// Links or unlinks the gains of one input (a column).
        /// </summary>
        public void ToggleColumn(int inIndex, bool linked)
        {
            for (int o = 0; o < gainLink.GetLength(1); o++)
            {
                gainLink[inIndex, o] = linked;
            }
        }

        /// <summary>
        /// Starts following gain changes for the links; calling it again does not follow twice.
        /// </summary>
        internal void InitNotifyValue()
        {
            foreach (NotifyValue<float> gain in InputGain)
            {
                gain.PropertyChanged -= Gain_PropertyChanged;
                gain.PropertyChanged += Gain_PropertyChanged;
            }
        }

        private void Gain_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The gains set below raise this handler again; the flag keeps those from spreading.
            if (following)
            {
                return;
            }
            for (int i = 0; i < gainLink.GetLength(0); i++)
            {
                for (int o = 0; o < gainLink.GetLength(1); o++)
                {
                    if (InputGain[i, o] == sender)
                    {
                        if (gainLink[i, o])
                        {
                            Follow(i, o, InputGain[i, o].Value);
                        }
                        return;
                    }
                }
            }
        }

        private void Follow(int inIndex, int outIndex, float value)
        {
            following = true;
            try
            {
                for (int k = 0; k < gainLink.GetLength(0); k++)
                {
                    if (gainLink[k, outIndex])
                    {
                        InputGain[k, outIndex].Value = value;
                    }
                    if (gainLink[inIndex, k])
                    {
                        InputGain[inIndex, k].Value = value;
                    }
                }
            }
            finally
            {
                following = false;
            }
        }
    }
}
