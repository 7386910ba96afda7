/*
 * Models a device mixer as output-by-input grids of on/off routing flags and gains stored as
 * shorts scaled by 100. MainMixer sizes its grids from the DSP config entry for DevIP and keeps
 * two views of each gain in step: the NotifyValue cells that are serialized, and ChanMixer objects
 * for display. Each side's change handler writes into the other, detaching a handler while it
 * writes so the change does not bounce back. FillAudioStruct packs each output row's routing flags
 * into 16-bit mask words, and FillParams unpacks a device struct back into the grids. Mixer is a
 * fixed-size variant whose gains flow one way, from ChanMixer into InputGain, and InitParam must
 * run before either class touches its arrays.
 */
using quadaNix.Protocol.DataStructs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media;

namespace UserRun.Models
{
    /// <summary>
    /// Mixer whose grid sizes come from DSPParamConfigCollection.DicDSPParamConfig[DevIP], so DevIP
    /// must be set and present in that dictionary before InitParam or FillParams runs.
    /// </summary>
    public class MainMixer : BaseParam
    {

        /// <summary>
        /// Indexed [output, input]; the Compile attribute marks it as struct field 1 for the
        /// reflection walk in NotifyData.InitCompileDic.
        /// </summary>
        [Compile(StructFieldIndex = 1u, ObjectFileName_En = "Active", ObjectFileName = "开关")]
        public NotifyValue<bool>[,] MixMatrix;
        /// <summary>
        /// DisplayDecimalOffset 100 matches the divide by 100 used whenever a raw value is copied
        /// into ChanMixer.Gain.
        /// </summary>
        [Compile(DisplayDecimalOffset = 100, StructFieldIndex = 2u, ObjectFileName_En = "Gain", ObjectFileName = "增益")]
        public NotifyValue<short>[,] InputGain;

        /// <summary>
        /// Reloaded from the config in both InitParam and FillParams; the arrays are allocated only
        /// in InitParam.
        /// </summary>
        public int InputNum;
        public int OutputNum;
        /// <summary>
        /// Per-output ChanMixer rows built by GetCurrentOutputGains, keyed by output index; a
        /// cached row is resized in place rather than rebuilt.
        /// </summary>
        public Dictionary<int,ObservableCollection<ChanMixer>> DicListGain;

        public MainMixer()
        {
            DicListGain = new Dictionary<int, ObservableCollection<ChanMixer>>();
        }

        /// <summary>
        /// The first call for an output builds one hooked ChanMixer per mixer input; later calls
        /// return the cached collection after growing or shrinking it to match the current config.
        /// </summary>
        public  ObservableCollection<ChanMixer>  GetCurrentOutputGains(int outputIndex)
        {
          
            if (!DicListGain.ContainsKey(outputIndex))
            {
                ObservableCollection<ChanMixer> listGains = new ObservableCollection<ChanMixer>();
                for (int i = 0; i < quadaNix.Config.DSPParamConfigCollection.DicDSPParamConfig[DevIP].TOTALINPUTNUM_MIXER; i++)
                {
                    ChanMixer gain = new ChanMixer();
                    gain.Gain = InputGain[outputIndex, i].Value / 100f;
                    gain.InputIndex = i;
                    gain.OutputIndex = outputIndex;
                    gain.PropertyChanged += ChanMixer_PropertyChanged;
                    listGains.Add(gain);
                }
              

                DicListGain.Add(outputIndex, listGains);
            }
            else
            {
                // Cached Count minus the mixer-only inputs. Example: TOTALINPUTNUM_MIXER 20,
                // TOTALINPUTNUM 16 and Count 18 give 18 - 4 = 14, under 16, so two entries are
                // appended with InputIndex 18 and 19; Count 22 gives 18, so two are removed from
                // the end.
                int realOutputNum = DicListGain[outputIndex].Count - ( quadaNix.Config.DSPParamConfigCollection.DicDSPParamConfig[DevIP].TOTALINPUTNUM_MIXER - quadaNix.Config.DSPParamConfigCollection.DicDSPParamConfig[DevIP].TOTALINPUTNUM);
                if (realOutputNum != quadaNix.Config.DSPParamConfigCollection.DicDSPParamConfig[DevIP].TOTALINPUTNUM)
                {
                    if (realOutputNum < quadaNix.Config.DSPParamConfigCollection.DicDSPParamConfig[DevIP].TOTALINPUTNUM)
                    {
                        // Missing entries are appended at the end, each taking the input after
                        // the row's last entry.
                        for (int i = realOutputNum; i < quadaNix.Config.DSPParamConfigCollection.DicDSPParamConfig[DevIP].TOTALINPUTNUM; i++)
                        {
                            ChanMixer gain = new ChanMixer();
                            gain.InputIndex = DicListGain[outputIndex].Count;
                            // Reads the gain after InputIndex is set, so the value comes from the
                            // cell of the new input.
                            gain.Gain = InputGain[outputIndex, gain.InputIndex].Value / 100f;
                            gain.OutputIndex = outputIndex;
                            gain.PropertyChanged += ChanMixer_PropertyChanged;
                            DicListGain[outputIndex].Add(gain);
                        }
                    }
                    else if (realOutputNum > quadaNix.Config.DSPParamConfigCollection.DicDSPParamConfig[DevIP].TOTALINPUTNUM)
                    {
                        for (int i = quadaNix.Config.DSPParamConfigCollection.DicDSPParamConfig[DevIP].TOTALINPUTNUM;  i< realOutputNum; i++)
                        {
                            // Each pass removes the current last entry; its handler is detached
                            // first so the dropped item can no longer write into InputGain.
                            int delIndex = DicListGain[outputIndex].Count - 1;
                            DicListGain[outputIndex][delIndex].PropertyChanged -= ChanMixer_PropertyChanged;
                            DicListGain[outputIndex].RemoveAt(delIndex);
                           

                        }
                    }
                }
                
            }
            // The same collection instance is returned every time, so anything bound to it sees
            // the appends and removals.
            return DicListGain[outputIndex];
        }

        /// <summary>
        /// Grid [output, input] of reusable ChanMixer cells, one per pair, allocated in InitParam
        /// and filled in by BindMixerGain and Gain_PropertyChanged.
        /// </summary>
        public ChanMixer[,] ChanMixers;
        /// <summary>
        /// Prepares the preallocated cell for one input/output pair and stores system.Clone()
        /// rather than system itself. Binding a cell again (a refresh) keeps one handler.
        /// </summary>
        public ChanMixer BindMixerGain(int inputIndex,int outputIndex, quadaNix.GFigure.Controls.SystemCmd system)
        {
            // The parameters come as (input, output), but the grid is indexed [output, input].
            ChanMixer gain = ChanMixers[outputIndex, inputIndex];
            gain.Gain = InputGain[outputIndex, inputIndex].Value / 100f;
            gain.InputIndex = inputIndex;
            gain.OutputIndex = outputIndex;
            gain.SystemCmd = system.Clone();
            gain.PropertyChanged -= ChanMixer_PropertyChanged;
            gain.PropertyChanged += ChanMixer_PropertyChanged;
            return gain;
        }
        

        /// <summary>
        /// Runs when a GainNotifyValue changes. It mirrors the value into the ChanMixers cell at
        /// its Row and Col, then copies the raw value into the InputGain cells named by the cell's
        /// SystemCmd, whose indices are 1-based.
        /// </summary>
        void Gain_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The property name is derived from a lambda; the cast result is null-checked before
            // use.
            if (e.PropertyName== MethodBase.GetPropertyNameFromMethod2(() => (sender as GainNotifyValue).Value)){
                GainNotifyValue obj = (sender as GainNotifyValue);
                if (obj != null)
                {
                    ChanMixer gain = ChanMixers[obj.Row, obj.Col];
                    

                    // Detached during the write so this update does not run
                    // ChanMixer_PropertyChanged and write back into InputGain.
                    gain.PropertyChanged -= ChanMixer_PropertyChanged;

                    gain.Gain = obj.Value / 100f;

                    gain.PropertyChanged += ChanMixer_PropertyChanged;


                    // Cells never passed through BindMixerGain have no SystemCmd and get only the
                    // display update.
                    if (gain.SystemCmd == null)
                    {
                        return;
                    }

                    // An index of 0 or below leaves that pair out. Example: ChanIndex_Out 3 and
                    // ChanIndex_In 5 write InputGain[2, 4].
                    if (gain.SystemCmd.ChanIndex_Out > 0 && gain.SystemCmd.ChanIndex_In > 0)
                    {
                        // The handler is detached while writing so the target's own change does
                        // not re-enter this method for that cell.
                        InputGain[gain.SystemCmd.ChanIndex_Out-1, gain.SystemCmd.ChanIndex_In-1].PropertyChanged -= Gain_PropertyChanged;
                        InputGain[gain.SystemCmd.ChanIndex_Out-1, gain.SystemCmd.ChanIndex_In-1].Value = obj.Value;

                        InputGain[gain.SystemCmd.ChanIndex_Out - 1, gain.SystemCmd.ChanIndex_In - 1].PropertyChanged += Gain_PropertyChanged;
                    }
                    // With IsUseMoreChanIndex set, up to three more (out, in) pairs get the same
                    // raw value, each skipped when either index is 0 or below.
                    if (gain.SystemCmd.IsUseMoreChanIndex)
                    {
                        if (gain.SystemCmd.ChanIndex_Out_2 > 0 && gain.SystemCmd.ChanIndex_In_2 > 0)
                        {
                            InputGain[gain.SystemCmd.ChanIndex_Out - 1, gain.SystemCmd.ChanIndex_In - 1].PropertyChanged -= Gain_PropertyChanged;
                            InputGain[gain.SystemCmd.ChanIndex_Out_2-1, gain.SystemCmd.ChanIndex_In_2-1].Value = obj.Value;

                            InputGain[gain.SystemCmd.ChanIndex_Out - 1, gain.SystemCmd.ChanIndex_In - 1].PropertyChanged += Gain_PropertyChanged;
                        }
                        if (gain.SystemCmd.ChanIndex_Out_3 > 0 && gain.SystemCmd.ChanIndex_In_3 > 0)
                        {
                            InputGain[gain.SystemCmd.ChanIndex_Out - 1, gain.SystemCmd.ChanIndex_In - 1].PropertyChanged -= Gain_PropertyChanged;
                            InputGain[gain.SystemCmd.ChanIndex_Out_3-1, gain.SystemCmd.ChanIndex_In_3-1].Value = obj.Value;

                            InputGain[gain.SystemCmd.ChanIndex_Out - 1, gain.SystemCmd.ChanIndex_In - 1].PropertyChanged += Gain_PropertyChanged;
                        }
                        if (gain.SystemCmd.ChanIndex_Out_4 > 0 && gain.SystemCmd.ChanIndex_In_4 > 0)
                        {
                            InputGain[gain.SystemCmd.ChanIndex_Out - 1, gain.SystemCmd.ChanIndex_In - 1].PropertyChanged -= Gain_PropertyChanged;
                            InputGain[gain.SystemCmd.ChanIndex_Out_4-1, gain.SystemCmd.ChanIndex_In_4-1].Value = obj.Value;

                            InputGain[gain.SystemCmd.ChanIndex_Out - 1, gain.SystemCmd.ChanIndex_In - 1].PropertyChanged += Gain_PropertyChanged;
                        }
                    }


                }
            }

        }

        /// <summary>
        /// Runs when a ChanMixer's Gain changes and turns it back into hundredths for InputGain.
        /// That write fires Gain_PropertyChanged, which refreshes the ChanMixers cell.
        /// </summary>
        void ChanMixer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
           


            if(e.PropertyName== MethodBase.GetPropertyNameFromMethod2(()=>(sender as ChanMixer).Gain)){
                ChanMixer gain = sender as ChanMixer;
                // The list holds exactly one target, so the loop below writes a single cell.
                List<ChanMixer> gains = new List<ChanMixer>();
                // A bound cell's target comes from its SystemCmd (1-based); a row built by
                // GetCurrentOutputGains has none and writes its own cell.
                gains.Add(gain.SystemCmd == null ? gain : ChanMixers[gain.SystemCmd.ChanIndex_Out-1, gain.SystemCmd.ChanIndex_In-1]);
                if (gains != null && gains.Count > 0)
                {
                    try
                    {
                        foreach (var item in gains)
                        {

                            // The value comes from the sender, not from the target item; for
                            // example 6.5 becomes 650. Any exception here is caught and ignored,
                            // so that write is lost.
                            InputGain[item.OutputIndex, item.InputIndex].Value = (short)(gain.Gain * 100);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

        }

       


        /// <summary>
        /// Reads the sizes from the config, allocates all three grids, replaces each gain cell with
        /// a hooked GainNotifyValue, and finishes with ResetParam so the routing starts as the
        /// identity.
        /// </summary>
        public override void InitParam()
        {
            InputNum = quadaNix.Config.DSPParamConfigCollection.DicDSPParamConfig[DevIP].TOTALINPUTNUM_MIXER;
            OutputNum = quadaNix.Config.DSPParamConfigCollection.DicDSPParamConfig[DevIP].TOTALOUTPUTNUM_MIXER;
            MixMatrix = new NotifyValue<bool>[OutputNum, InputNum];
            InputGain = new NotifyValue<short>[OutputNum, InputNum];
            ChanMixers = new ChanMixer[OutputNum, InputNum];
            for (int i = 0; i < OutputNum; i++)
            {
                for (int j = 0; j < InputNum; j++)
                {
                    MixMatrix[i, j] = new NotifyValue<bool>(i == j);
                    InputGain[i, j] = new NotifyValue<short>(-7200, 1200);

                    // Carries its [output, input] position so Gain_PropertyChanged can find the
                    // matching ChanMixers cell. The base gets -7200 as init and 1200 as max, which
                    // are -72 and 12 after dividing by 100, the same limits ChanMixer.Gain clamps
                    // to.
                    GainNotifyValue gainObj = new GainNotifyValue(i, j, -72 * 100, 12 * 100);
                    InputGain[i, j] = gainObj;
                    gainObj.PropertyChanged += Gain_PropertyChanged;

                    ChanMixers[i, j] = new ChanMixer();
                   


                }
            }
            ResetParam();
        }

        public override void ResetParam()
        {
            for (int i = 0; i < OutputNum; i++)
            {
                for (int j = 0; j < InputNum; j++)
                {
                    // Turns on only input j to output j; with 4 outputs and 6 inputs only cells
                    // [0,0] through [3,3] are on. Gains are left as they are.
                    MixMatrix[i, j].Value = i == j ? true : false;
                }
            }
        }

        /// <summary>
        /// Builds each output row's mask as binary strings. Prepending each bit puts input 0 in the
        /// lowest bit: inputs 0 and 2 on out of 3 give "101", which is 5. Gains are not copied into
        /// the struct.
        /// </summary>
        public override object FillAudioStruct()
        {
            try
            {
                tag_sMixer result_mixer = new tag_sMixer(0);
                for (int i = 0; i < OutputNum; i++)
                {
                    string pre_mixer_taps_16bit_0 = string.Empty;
                    string pre_mixer_taps_16bit_1 = string.Empty;
                    string pre_mixer_taps_16bit_2 = string.Empty;
                    string pre_mixer_taps_16bit_3 = string.Empty;
                    for (int j = 0; j < InputNum; j++)
                    {
                        // Inputs 0–15 go to word 0, 16–31 to word 1, 32–47 to word 2, and every
                        // input from 48 up to word 3.
                        if (j < 16)
                        {
                            pre_mixer_taps_16bit_0 = (MixMatrix[i, j].Value ? "1" : "0") + pre_mixer_taps_16bit_0;
                        }
                        else if (j < 32)
                        {
                            pre_mixer_taps_16bit_1 = (MixMatrix[i, j].Value ? "1" : "0") + pre_mixer_taps_16bit_1;
                        }
                        else if (j < 48)
                        {
                            pre_mixer_taps_16bit_2 = (MixMatrix[i, j].Value ? "1" : "0") + pre_mixer_taps_16bit_2;
                        }
                        else
                        {
                            pre_mixer_taps_16bit_3 = (MixMatrix[i, j].Value ? "1" : "0") + pre_mixer_taps_16bit_3;
                        }


                    }
                    quadaNix.Common.DataConvert.PolishZero(pre_mixer_taps_16bit_0, 16);
                    quadaNix.Common.DataConvert.PolishZero(pre_mixer_taps_16bit_1, 16);
                    quadaNix.Common.DataConvert.PolishZero(pre_mixer_taps_16bit_2, 16);
                    quadaNix.Common.DataConvert.PolishZero(pre_mixer_taps_16bit_3, 16);
                    // A word with no inputs in its range stays at the value given by the struct
                    // constructor.
                    if (!string.IsNullOrEmpty(pre_mixer_taps_16bit_0))
                    {
                        result_mixer.mixer_mask[i].input_mask[0] = Convert.ToUInt16(pre_mixer_taps_16bit_0, 2);
                    }
                    if (!string.IsNullOrEmpty(pre_mixer_taps_16bit_1))
                    {
                        result_mixer.mixer_mask[i].input_mask[1] = Convert.ToUInt16(pre_mixer_taps_16bit_1, 2);
                    }
                    if (!string.IsNullOrEmpty(pre_mixer_taps_16bit_2))
                    {
                        result_mixer.mixer_mask[i].input_mask[2] = Convert.ToUInt16(pre_mixer_taps_16bit_2, 2);
                    }
                    if (!string.IsNullOrEmpty(pre_mixer_taps_16bit_3))
                    {
                        result_mixer.mixer_mask[i].input_mask[3] = Convert.ToUInt16(pre_mixer_taps_16bit_3, 2);
                    }

                }
                return result_mixer;
            }
            catch (Exception)
            {
                return new tag_mixer(0);
            }
        }

        /// <summary>
        /// Sizes are re-read from the config, not from the struct. Setting each InputGain value
        /// fires Gain_PropertyChanged, so the ChanMixers grid follows. An exception ends the loop
        /// silently, leaving the cells already filled as they are.
        /// </summary>
        public override void FillParams(object Aud_struct)
        {
            try
            {
                tag_mixer mixer = (tag_mixer)Aud_struct;
                OutputNum = quadaNix.Config.DSPParamConfigCollection.DicDSPParamConfig[DevIP].TOTALOUTPUTNUM_MIXER;
                InputNum = quadaNix.Config.DSPParamConfigCollection.DicDSPParamConfig[DevIP].TOTALINPUTNUM_MIXER;
                for (int i = 0; i < OutputNum; i++)
                {
                    for (int j = 0; j < InputNum; j++)
                    {
                        // Input j's flag is bit j % 16 of mask word j / 16, the reverse of the
                        // packing in FillAudioStruct; for example, j = 19 reads word 1, bit 3.
                        MixMatrix[i, j].Value = quadaNix.Common.MyConvert.UintGetBitValue(mixer.input_mask[i].input_mask[(int)Math.Floor(((double)j / 16))], j % 16);
                        InputGain[i, j].Value = (short)mixer.input_gain[i].input_gain[j];
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// A short value tagged with its fixed [output, input] position in MainMixer's grids.
    /// </summary>
    public class GainNotifyValue : NotifyValue<short>
    {
       
        public GainNotifyValue(int row,int col,short init, short max)
            : base(init, max)
        {
            Row = row;
            Col = col;
        }
        public int Row { get; private set; }
        public int Col { get; private set; }

    }
    /// <summary>
    /// Display model for one mixer cell; InputIndex and OutputIndex stay at -1 until a caller
    /// assigns them.
    /// </summary>
    public class ChanMixer : INotifyPropertyChanged
    {
        

        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public ChanMixer()
        {
            this.InputIndex = -1;
            this.OutputIndex = -1;
        }
        double _width;
        /// <summary>
        /// Raises PropertyChanged on every set, even when the value does not change.
        /// </summary>
        public double Width
        {
            get
            {
                return this._width;
            }
            set
            {
                this._width = value;
                this.NotifyPropertyChanged(MethodBase.GetPropertyNameFromMethod2(()=>(this as ChanMixer).Width));
            }
        }

        double _gain;
        public double Gain
        {
            get { return _gain; }
            // Clamps the value to the range -72 to 12, so 15 is stored as 12. It notifies only on
            // a real change, which also ends the write-back cycle between the two handlers.
            set
            {
                if (value > 12)
                {
                    value = 12;
                }
                else if (value < -72)
                {
                    value = -72;
                }

                if (_gain != value)
                {
                    _gain = value;
                    this.NotifyPropertyChanged(MethodBase.GetPropertyNameFromMethod2(()=>(this as ChanMixer).Gain));
                }
            }
        }

        public int InputIndex;
        public int OutputIndex;

        public event PropertyChangedEventHandler PropertyChanged;


        private quadaNix.GFigure.Controls.SystemCmd _systemCmd;
        /// <summary>
        /// Set only by BindMixerGain; when it is null, both MainMixer handlers fall back to the
        /// cell's own indices or stop early.
        /// </summary>
        public quadaNix.GFigure.Controls.SystemCmd SystemCmd
        {
            get { return _systemCmd; }
            set { _systemCmd = value; }
        }

        private Brush _foreground;
        /// <summary>
        /// Raises no change notification.
        /// </summary>
        public Brush Foreground
        {
            get { return _foreground; }
            set { _foreground = value; }
        }


    }


    /// <summary>
    /// StructType resolves to chanels through this attribute. Sizes are fixed at 18 outputs by 17
    /// inputs, and gains flow only from ChanMixer into InputGain.
    /// </summary>
    [RelaType(typeof(chanels))]
    public class Mixer : BaseParam {

        [Compile(StructFieldIndex = 1u)]
        public NotifyValue<bool>[,] MixMatrix;
        [Compile(StructFieldIndex = 2u)]
        public NotifyValue<short>[,] InputGain;

        public int InputNum;
        public int OutputNum;

        public Mixer()
        {
            InputNum = 17;
            OutputNum = 18;
        }

        /// <summary>
        /// 获取当前输出通道的增益
        /// </summary>
        public ObservableCollection<ChanMixer> GetCurrentOutputGains(int outputIndex)
        {
            // A fresh list is built on every call and nothing is cached, so each hooked ChanMixer
            // from earlier calls still writes into InputGain.
            ObservableCollection<ChanMixer> listGains = new ObservableCollection<ChanMixer>();
            for (int i = 0; i < InputGain.GetLength(1); i++)
            {
                ChanMixer gain = new ChanMixer();
                // InputGain is indexed [output, input]; dividing by 100f keeps the fraction: -650
                // gives -6.5.
                gain.Gain = InputGain[outputIndex, i].Value / 100f;
                gain.InputIndex = i;
                gain.OutputIndex = outputIndex;
                gain.PropertyChanged += Gain_PropertyChanged;
                listGains.Add(gain);
            }

            return listGains;
        }

        void Gain_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == MethodBase.GetPropertyNameFromMethod2(() => (sender as ChanMixer).Gain))
            {
                ChanMixer gain = sender as ChanMixer;
                if (gain != null)
                {
                    // The reverse of the divide by 100; the cast truncates toward zero, so -6.555
                    // becomes -655.
                    InputGain[gain.OutputIndex, gain.InputIndex].Value = (short)(gain.Gain * 100);
                }

            }

        }

        /// <summary>
        /// Uses the sizes set in the constructor; all routing flags keep their default until
        /// ResetParam runs.
        /// </summary>
        public override void InitParam()
        {
            MixMatrix = new NotifyValue<bool>[OutputNum, InputNum];
            InputGain = new NotifyValue<short>[OutputNum, InputNum];
            for (int i = 0; i < OutputNum;i++ )
            {
                for (int j = 0; j < InputNum;j++)
                {
                    MixMatrix[i, j] = new NotifyValue<bool>();
                    InputGain[i,j] =new NotifyValue<short>(-72 * 100, 12 * 100);
                }
            }
        }

        public override void ResetParam()
        {
            for (int i = 0; i < OutputNum; i++)
            {
                for (int j = 0; j < InputNum; j++)
                {
                    MixMatrix[i, j].Value = i == j ? true : false;
                }
            }
        }

        /// <summary>
        /// Stores both counts, copies the raw gains, and packs the flags into two mask words. With
        /// 17 inputs, word 1 holds only input 16: on gives "1", which is 1.
        /// </summary>
        public override object FillAudioStruct()
        {
            tag_mixer result_mixer = new tag_mixer(0);
            result_mixer.input_num = (short)InputNum;
            result_mixer.output_num = (short)OutputNum;            
            for (int i = 0; i < OutputNum; i++)
            {
                string mixer_taps_16bit_0 = string.Empty;
                string mixer_taps_16bit_1 = string.Empty;
                for (int j =0; j < InputNum; j++)
                {
                    result_mixer.input_gain[i].input_gain[j] = InputGain[i, j].Value;

                    if (j < 16)
                    {
                        mixer_taps_16bit_0 = (MixMatrix[i, j].Value ? "1" : "0") + mixer_taps_16bit_0;
                    }
                    else
                    {
                        mixer_taps_16bit_1 = (MixMatrix[i, j].Value ? "1" : "0") + mixer_taps_16bit_1;
                    }
                    
                }
                result_mixer.input_mask[i].input_mask[0] = Convert.ToUInt16(mixer_taps_16bit_0, 2);
                result_mixer.input_mask[i].input_mask[1] = Convert.ToUInt16(mixer_taps_16bit_1, 2);
            }
            return result_mixer;
        }

        /// <summary>
        /// Counts come from the struct rather than the constructor, and the arrays are not
        /// reallocated to match. The unpacking mirrors MainMixer.FillParams.
        /// </summary>
        public override void FillParams(object Aud_struct)
        {
            tag_mixer mixer = (tag_mixer)Aud_struct;
            OutputNum = mixer.output_num;
            InputNum = mixer.input_num;
            for (int i = 0; i < OutputNum; i++)
            {
                for (int j = 0; j < InputNum; j++)
                {
                    MixMatrix[i, j].Value = quadaNix.Common.MyConvert.UintGetBitValue(mixer.input_mask[i].input_mask[(int)Math.Floor(((double)j / 16))], j % 16);
                    InputGain[i, j].Value = (short)mixer.input_gain[i].input_gain[j];
                }
            }
        }
    }
}
