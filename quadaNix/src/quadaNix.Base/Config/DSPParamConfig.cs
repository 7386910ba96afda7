namespace quadaNix.Config
{
    /// <summary>
    /// 设备通道配置: one device's channel counts (local and Dante, in and out) and its main
    /// mixer size. The INIT counts are what a device starts with until it reports its own; the
    /// mixer is allocated at that size, so the INIT mixer width is also its item stride.
    /// </summary>
    public class DSPParamConfig
    {
        public int INITLOCALINPUTNUM = 32;
        public int INITDANTEINPUTNUM = 32;
        public int INITLOCALOUTPUTNUM = 32;
        public int INITDANTEOUTPUTNUM = 32;

        public int LOCALINPUTNUM;
        public int DANTEINPUTNUM;
        public int LOCALOUTPUTNUM;
        public int DANTEOUTPUTNUM;

        /// <summary>
        /// Mixer inputs and outputs beyond the channels (the product's own sources and buses).
        /// </summary>
        private int mixerInputDiscount;
        private int mixerOutputDiscount;

        public DSPParamConfig()
        {
            LOCALINPUTNUM = INITLOCALINPUTNUM;
            DANTEINPUTNUM = INITDANTEINPUTNUM;
            LOCALOUTPUTNUM = INITLOCALOUTPUTNUM;
            DANTEOUTPUTNUM = INITDANTEOUTPUTNUM;
        }

        public int TOTALINPUTNUM
        {
            get { return LOCALINPUTNUM + DANTEINPUTNUM; }
        }

        public int TOTALOUTPUTNUM
        {
            get { return LOCALOUTPUTNUM + DANTEOUTPUTNUM; }
        }

        /// <summary>
        /// Main mixer inputs: every input channel and the product's extra mixer inputs.
        /// </summary>
        public int TOTALINPUTNUM_MIXER
        {
            get { return TOTALINPUTNUM + mixerInputDiscount; }
        }

        /// <summary>
        /// Main mixer outputs: every output channel and the product's extra mixer outputs.
        /// </summary>
        public int TOTALOUTPUTNUM_MIXER
        {
            get { return TOTALOUTPUTNUM + mixerOutputDiscount; }
        }

        /// <summary>
        /// Main mixer inputs at the INIT counts: the width of the allocated mixer, so a flat
        /// crosspoint number n is input n % this and output n / this.
        /// </summary>
        public int INITTOTALINPUTNUM_MIXER
        {
            get { return INITLOCALINPUTNUM + INITDANTEINPUTNUM; }
        }

        /// <summary>
        /// Sets the product's extra mixer inputs and outputs.
        /// </summary>
        public void SetMixerDiscount(int inputNum, int outputNum)
        {
            mixerInputDiscount = inputNum;
            mixerOutputDiscount = outputNum;
        }
    }
}
