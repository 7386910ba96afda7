/*
 * Tracks live meter levels, scene selection and device-pushed parameter changes for the one device
 * whose IP is given to the constructor. The constructor reads channel counts and the
 * InputSource/OutputSource objects for that IP. init then subscribes to level reports, parameter
 * pushes and the device-offline event, and a 20-second timer starts. Level packets are assembled
 * in the device's TotalLevelData buffer and decoded into inputLevel, outputLevel and the channel
 * Level properties, and each timer tick compares those arrays with a snapshot to detect that data
 * stopped changing. lockObject holds a boxed bool that the timer, IsLogined and the meter writers
 * share to decide whether channel Level properties are updated.
 */
using quadaNix.Common;
using quadaNix.Config;
using quadaNix.Protocol;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Timers;
using UserRun.Models;

namespace UserRun.ViewModels
{
    public class MainViewModels : SimpleMvvmToolkit.ViewModelBase<MainViewModels>
    {
        /// <summary>
        /// Setting true also turns the meter flag in lockObject on, so channel Level properties
        /// resume updating; setting false leaves that flag unchanged.
        /// </summary>
        public bool IsLogined { get { return isLogined; } set { isLogined = value; if (value) { lock (lockObject) { lockObject = true; } }; } }
        /// <summary>
        /// The getter reads the online device's Scene when the IP is in OnlinedDevices, and
        /// otherwise the cached scence value.
        /// </summary>
        public int Sence
        {
            get
            {
                if (DevManager.OnlinedDevices.ContainsKey(ipAddress))
                    return DevManager.OnlinedDevices[ipAddress].Scene;
                else
                    return scence;
            }
            set
            {
                // When the device is online, the new scene is stored on it and, unless
                // IsLoadingParam is true, announced and sent with LoadSence; the cache update and
                // change notification at the end happen in every case.
                if (DevManager.OnlinedDevices.ContainsKey(ipAddress))
                {
                    DevManager.OnlinedDevices[ipAddress].Scene = value;
                    if (!IsLoadingParam)
                    {
                        CommonMsgManager.NotifySenceChanged(ipAddress);//调用加场景推送过来
                        CmdManager.LoadSence(ipAddress, value, string.Empty);
                    }
                }
                this.scence = value; this.NotifyPropertyChanged(vm => vm.Sence);
            }
        }
        public ObservableCollection<ChanInput> ListChanInput;
        public ObservableCollection<ChanOutput> ListChanOutput;
        MsgManager msgManager;
        IPAddress ipAddress;
        /// <summary>
        /// 验证是否有网络数据传输过来
        /// </summary>
        System.Timers.Timer dataIsReceive;
        /// <summary>
        /// Channel counts come from the device's DSP config. They stay 0 when the IP has no config,
        /// which gives empty level arrays and meter loops that do nothing.
        /// </summary>
        int int_totalInputLevelNum;
        int int_totalOutputLevelNum;
        /// <summary>
        /// Latest decoded level per channel, clamped below at noDataLevelVal; the timer compares
        /// these with the temp snapshots.
        /// </summary>
        float[] inputLevel;
        float[] outputLevel;
        /// <summary>
        /// Snapshots taken by the timer. They stay null until the first tick, which is how that
        /// tick knows to only take a snapshot.
        /// </summary>
        float[] tempInputLevel;
        float[] tempOutputLevel;
        /// <summary>
        /// Floor for stored levels, and the value written to channels when the device goes offline.
        /// </summary>
        int noDataLevelVal = -12000;
        InputSource inputSource;
        OutputSource outputSource;
        bool isLogined = false;
        int scence;
        /// <summary>
        /// Boxed bool flag: while true, SetMeters and SetMetersByVal write readings to the channel
        /// objects. The timer sets it false when levels stop changing and true when they change
        /// again, and setting IsLogined true also sets it true.
        /// </summary>
        object lockObject = true;
        /// <summary>
        /// While true, level packets are dropped and scene changes are neither announced nor sent
        /// to the device.
        /// </summary>
        public bool IsLoadingParam = false;
        public MainViewModels(MsgManager msgManager, IPAddress ipaddr)
        {
            ListChanInput = new ObservableCollection<ChanInput>();
            ListChanOutput = new ObservableCollection<ChanOutput>();
            dataIsReceive = new System.Timers.Timer();
            this.msgManager = msgManager;
            ipAddress = ipaddr;
            // 20000 ms; AutoReset keeps its default of true, so Elapsed fires every 20 s until the
            // timer is stopped.
            dataIsReceive.Interval = 20000;
            if (DSPParamConfigCollection.DicDSPParamConfig.ContainsKey(ipAddress))
            {
                int_totalInputLevelNum = DSPParamConfigCollection.DicDSPParamConfig[ipAddress].TOTALINPUTNUM;
                int_totalOutputLevelNum = DSPParamConfigCollection.DicDSPParamConfig[ipAddress].TOTALOUTPUTNUM;
            }
            inputLevel = new float[int_totalInputLevelNum];
            outputLevel = new float[int_totalOutputLevelNum];
            // inputSource and outputSource stay null if the IP has no parameter manager.
            if (ParamManagerCollection.DicParamManager.ContainsKey(ipAddress))
            {
                inputSource = (InputSource)ParamManagerCollection.DicParamManager[ipAddress].DspParamDic[ClassFieldInfoEntity.INPUTPARAMKEY][0];
                outputSource = (OutputSource)ParamManagerCollection.DicParamManager[ipAddress].DspParamDic[ClassFieldInfoEntity.OUTPUTPARAMKEY][0];
            }
            // init runs before the timer starts, so the Elapsed handler is attached before the
            // first tick.
            init(); 
            if (!dataIsReceive.Enabled)
                dataIsReceive.Start();
        }
        /// <summary>
        /// Called only from the constructor; every call would add another subscription to each
        /// event.
        /// </summary>
        private void init()//初始化
        {
            this.msgManager.LevelReported += new EventHandler<NetEventArgs>(msgManager_LevelReported);
            this.msgManager.ProcParamSetted += new EventHandler<NetEventArgs>(msgManager_ProcParamSetted);
            this.msgManager.LevelReportedByVal += new EventHandler<NetEventArgs>(msgManager_LevelReportedByVal);
            DevManager.CurrentDeviceOfflined += new EventHandler<NetEventArgs>(MainViewModels_CurrentDeviceOfflined);
            dataIsReceive.Elapsed += new ElapsedEventHandler(dataIsReceive_Elapsed);
        }
        /// <summary>
        /// e.tag must box a float, or the unboxing cast throws; the one value is applied to every
        /// input and output channel.
        /// </summary>
        private void msgManager_LevelReportedByVal(object sender, NetEventArgs e)//电平遍历回传
        {
            SetMetersByVal((float)e.tag, int_totalInputLevelNum, int_totalOutputLevelNum);
        }
        

        /// <summary>
        /// Raised on a thread-pool thread, since no SynchronizingObject is set. The first tick only
        /// allocates and fills the snapshots. Later ticks treat identical arrays as a stall: they
        /// log once, clear the flag and play the warning sound. Changed arrays set the flag back to
        /// true and refresh the snapshot.
        /// </summary>
        private void dataIsReceive_Elapsed(object sender, ElapsedEventArgs e)//20s没收到数据出发time
        {
            if (tempInputLevel != null && tempOutputLevel != null)//第一次进入时没有值，tempInputLevel赋值，以后再检查数据是否都没收到
            {
                // Element-wise compare. With zero channels both pairs are empty and always equal,
                // so such a device counts as stalled on every tick after the first.
                if (inputLevel.SequenceEqual(tempInputLevel) && outputLevel.SequenceEqual(tempOutputLevel))//20s内数据没变化表示没收到数据
                {
                    // Logging happens only while the flag is still true, so a stall is logged on
                    // its first tick; the flag is cleared right after and stays false until values
                    // change.
                    if ((bool)lockObject)
                    {
                        string strErrorInfo = this.ipAddress.ToString();
                        if (inputLevel.Length == 0 && outputLevel.Length == 0 && ipAddress.ToString() != "0.0.0.0")
                        {
                            string ip = "设备IP:" + strErrorInfo + "沒有返回任何参数。";
                            LogHelper.WriteLog(ip);
                        }
                        else
                        {
                            if (DevManager.OnlinedDevices.ContainsKey(this.ipAddress))
                            {
                                strErrorInfo = DevManager.OnlinedDevices[this.ipAddress].Name;
                                string ip = "设备名:" + strErrorInfo;
                                LogHelper.WriteLog(ip);
                            }
                        }
                    }
                    lock (lockObject)
                    {
                        lockObject = false;
                    }
                    // Sits outside the flag check, so the sound plays on every stalled tick, not
                    // just the first, for any address except 0.0.0.0.
                    if (ipAddress.ToString() != "0.0.0.0")
                        PlayHelper.playSound(ConfigBase.WaringSoundFileName);
                }
                else //状态改为有数据
                {
                    lock (lockObject)
                    {
                        lockObject = true;
                    }
                    // Copy lengths match because the snapshot and live arrays are sized from the
                    // same counts.
                    Array.ConstrainedCopy(inputLevel, 0, tempInputLevel, 0, tempInputLevel.Length);
                    Array.ConstrainedCopy(outputLevel, 0, tempOutputLevel, 0, tempOutputLevel.Length);
                }
            }
            else
            {
                tempInputLevel = new float[int_totalInputLevelNum];
                tempOutputLevel = new float[int_totalOutputLevelNum];
                Array.ConstrainedCopy(inputLevel, 0, tempInputLevel, 0, tempInputLevel.Length);
                Array.ConstrainedCopy(outputLevel, 0, tempOutputLevel, 0, tempOutputLevel.Length);
            }
        }
        /// <summary>
        /// 当设备连接断开后将所有电平设置为-120
        /// </summary>
        private void SetLevelTo_120()
        {
            // Does nothing when the IP has no parameter manager. Input channels with SinWave set
            // keep their level; every other input and all outputs get noDataLevelVal.
            if (ParamManagerCollection.DicParamManager.ContainsKey(ipAddress))
            {
                foreach (var item in InputViewModel.InputModel(ipAddress).ChanInputList)
                {
                    if (!item.SinWave)
                        item.Level = noDataLevelVal;
                }
                foreach (var item in OutputViewModel.OutputModel(ipAddress).ChanOutputList)
                {
                    item.Level = noDataLevelVal;
                }
            }
        }

        private void MainViewModels_CurrentDeviceOfflined(object sender, NetEventArgs e)
        {
            // The event carries the device IP in e.IP, so only events for this instance's IP are
            // handled.
            if (e.IP.Equals(this.ipAddress))
            {
                IsLogined = false;
                // The name comes from OnlinedDevices first, then SearchedDevices; otherwise it
                // stays the IP text.
                string strErrorInfo = this.ipAddress.ToString();
                if (DevManager.OnlinedDevices.ContainsKey(this.ipAddress))
                {
                    strErrorInfo = DevManager.OnlinedDevices[this.ipAddress].Name;
                }
                else if (DevManager.SearchedDevices.ContainsKey(this.ipAddress))
                {
                    strErrorInfo = DevManager.SearchedDevices[this.ipAddress].Name;
                }

                LogHelper.WriteLog("设备名:" + strErrorInfo + "停止接收数据!");
                SetLevelTo_120();
            }
        }




        /// <summary>
        /// Applies a parameter change pushed by the device. Bytes 0-1 give a DSP number and bytes
        /// 2-3 a parameter number, joined into a key; DSP 3 with parameter 7 gives "307". A key
        /// found directly takes its value from bytes 4-5. Otherwise a channel or matrix-cell suffix
        /// is appended and the value is read from offset 6. Any exception, such as a short payload
        /// or an IP with no parameter manager, is swallowed and the message is dropped.
        /// </summary>
        private void msgManager_ProcParamSetted(object sender, NetEventArgs e)//当设备通过遥控器或其他方式修改了参数
        {
            try
            {
                byte[] content = (byte[])e.obj;
                if (content != null)
                {
                    int dspIndex = DataConvert.BytesToInt(content, 0, 2);//DSP编号
                    int paramIndex = DataConvert.BytesToInt(content, 2, 2);//参数类型
                    // paramIndex is padded to two digits; 12 stays "12" and 123 keeps three
                    // digits, so key length varies.
                    string dataIndex = dspIndex.ToString() + (paramIndex < 10 ? "0" + paramIndex.ToString() : paramIndex.ToString());

                    if (ParamManagerCollection.DicParamManager[ipAddress].IndexDspParamDic.ContainsKey(dataIndex))
                    {
                        int valType = BitConverter.ToInt16(content, 4);//值类型
                        // Each write here is bracketed by NotSendToDevice = true and then false,
                        // so whatever reacts to the value change sees the flag set during this
                        // update.
                        ParamManagerCollection.DicParamManager[ipAddress].IndexDspParamDic[dataIndex].FieldInfo.NotSendToDevice = true;

                        ParamManagerCollection.DicParamManager[ipAddress].IndexDspParamDic[dataIndex].Value.Value = valType;

                        ParamManagerCollection.DicParamManager[ipAddress].IndexDspParamDic[dataIndex].FieldInfo.NotSendToDevice = false;
                    }
                    else
                    {
                        // Mixer and matrix parameters are addressed per cell, by input channel in
                        // byte 4 and output channel in byte 5.
                        if (dspIndex == ParamManagerCollection.DicParamManager[ipAddress].DspParamDic[MixerViewModel.MIXERINDEXKEY][0].DspIndex || dspIndex == ParamManagerCollection.DicParamManager[ipAddress].DspParamDic[MatrixViewModel.MATRIXINDEXKEY][0].DspIndex)
                        {
                            int chanIn = DataConvert.BytesToInt(content, 4, 1);
                            int chanOut = DataConvert.BytesToInt(content, 5, 1);
                            // Cell number: with INITTOTALINPUTNUM_MIXER of 8, input 2 and output 1
                            // give 1 × 8 + 2 = 10, appended as "10"; cell 5 becomes "05".
                            int matrixMapBit = chanOut * DSPParamConfigCollection.DicDSPParamConfig[ipAddress].INITTOTALINPUTNUM_MIXER + chanIn;


                            Int16 valType = BitConverter.ToInt16(content, 6);
                            // The matrix notification goes out before the key lookup below, so it
                            // is sent even when no parameter matches; a value of 1 means true, and
                            // anything else means false.
                            if (msgManager != null)
                                msgManager.NotifyMatrixValueChanged(chanIn, chanOut, valType == 1 ? true : false);
                            dataIndex += matrixMapBit > 9 ? (matrixMapBit).ToString() : "0" + (matrixMapBit).ToString();
                        }
                        else
                        {
                            // Other parameters take a channel id from bytes 4-5, padded to two
                            // digits.
                            int chanid = DataConvert.BytesToInt(content, 4, 2);
                            dataIndex += (chanid < 10 ? "0" + chanid.ToString() : chanid.ToString());
                        }
                        if (ParamManagerCollection.DicParamManager[ipAddress].IndexDspParamDic.ContainsKey(dataIndex))
                        {
                            // String parameters carry UTF-8 text from offset 6 to the end, cut at
                            // the first NUL character.
                            if (ParamManagerCollection.DicParamManager[ipAddress].IndexDspParamDic[dataIndex].Value is NotifyValue<string>)
                            {
                                ParamManagerCollection.DicParamManager[ipAddress].IndexDspParamDic[dataIndex].FieldInfo.NotSendToDevice = true;
                                string val = Encoding.UTF8.GetString(content, 6, content.Length - 6);
                                int index = val.IndexOf('\0');
                                if (index >= 0)
                                    val = val.Remove(index);
                                ParamManagerCollection.DicParamManager[ipAddress].IndexDspParamDic[dataIndex].Value.Value = val;
                                ParamManagerCollection.DicParamManager[ipAddress].IndexDspParamDic[dataIndex].FieldInfo.NotSendToDevice = false;
                            }
                            else
                            {
                                // Numeric values are the 16-bit integer at offset 6, sign-extended
                                // to int.
                                int val = BitConverter.ToInt16(content, 6);
                                // Only values registered in NotifyValueDic are updated; others are
                                // left unchanged.
                                if (ParamManagerCollection.DicParamManager[ipAddress].NotifyValueDic.ContainsKey(ParamManagerCollection.DicParamManager[ipAddress].IndexDspParamDic[dataIndex].Value))
                                {
                                    ParamManagerCollection.DicParamManager[ipAddress].NotifyValueDic[ParamManagerCollection.DicParamManager[ipAddress].IndexDspParamDic[dataIndex].Value].FieldInfo.NotSendToDevice = true;
                                    // For N_Gain, the received number is a step added to the
                                    // current gain and clamped to the channel's N_MinGain to
                                    // N_MaxGain range; every other field takes the value as-is.
                                    if (ParamManagerCollection.DicParamManager[ipAddress].IndexDspParamDic[dataIndex].FieldInfo.FieldName == "N_Gain")
                                    {
                                        // ItemIndexs[0] is the channel index into the input or
                                        // output list, chosen below by the Param type.
                                        int index = ParamManagerCollection.DicParamManager[ipAddress].IndexDspParamDic[dataIndex].FieldInfo.ItemIndexs[0];
                                        ParamManagerCollection.DicParamManager[ipAddress].IndexDspParamDic[dataIndex].FieldInfo.NotSendToDevice = true;
                                        if (ParamManagerCollection.DicParamManager[ipAddress].IndexDspParamDic[dataIndex].Param is InputSource)
                                        {
                                            if (ParamManagerCollection.DicParamManager[ipAddress].NotifyValueDic.ContainsKey(InputViewModel.InputModel(ipAddress).ChanInputList[index].N_Gain))
                                                ParamManagerCollection.DicParamManager[ipAddress].NotifyValueDic[InputViewModel.InputModel(ipAddress).ChanInputList[index].N_Gain].FieldInfo.NotSendToDevice = true;
                                            // Example: gain 10 with step 5 and max 12 gives a sum
                                            // of 15 > 12, so the gain is set to 12; step -3 with
                                            // min 0 gives 7, within range, so the gain becomes 7.
                                            var sum = InputViewModel.InputModel(ipAddress).ChanInputList[index].N_Gain.Value + val;
                                            if (sum > InputViewModel.InputModel(ipAddress).ChanInputList[index].N_MaxGain.Value)
                                                InputViewModel.InputModel(ipAddress).ChanInputList[index].N_Gain.Value = InputViewModel.InputModel(ipAddress).ChanInputList[index].N_MaxGain.Value;
                                            else if(sum < InputViewModel.InputModel(ipAddress).ChanInputList[index].N_MinGain.Value)
                                                InputViewModel.InputModel(ipAddress).ChanInputList[index].N_Gain.Value = InputViewModel.InputModel(ipAddress).ChanInputList[index].N_MinGain.Value;
                                            else InputViewModel.InputModel(ipAddress).ChanInputList[index].N_Gain.Value += val;
                                            if (ParamManagerCollection.DicParamManager[ipAddress].NotifyValueDic.ContainsKey(InputViewModel.InputModel(ipAddress).ChanInputList[index].N_Gain))
                                                ParamManagerCollection.DicParamManager[ipAddress].NotifyValueDic[InputViewModel.InputModel(ipAddress).ChanInputList[index].N_Gain].FieldInfo.NotSendToDevice = false;
                                        }
                                        else
                                        {
                                            if (ParamManagerCollection.DicParamManager[ipAddress].NotifyValueDic.ContainsKey(OutputViewModel.OutputModel(ipAddress).ChanOutputList[index].N_Gain))
                                                ParamManagerCollection.DicParamManager[ipAddress].NotifyValueDic[OutputViewModel.OutputModel(ipAddress).ChanOutputList[index].N_Gain].FieldInfo.NotSendToDevice = true;
                                            var sum = OutputViewModel.OutputModel(ipAddress).ChanOutputList[index].N_Gain.Value + val;
                                            if (sum > OutputViewModel.OutputModel(ipAddress).ChanOutputList[index].N_MaxGain.Value)
                                                OutputViewModel.OutputModel(ipAddress).ChanOutputList[index].N_Gain.Value = OutputViewModel.OutputModel(ipAddress).ChanOutputList[index].N_MaxGain.Value;
                                            else if (sum < OutputViewModel.OutputModel(ipAddress).ChanOutputList[index].N_MinGain.Value)
                                                OutputViewModel.OutputModel(ipAddress).ChanOutputList[index].N_Gain.Value = OutputViewModel.OutputModel(ipAddress).ChanOutputList[index].N_MinGain.Value;
                                            else OutputViewModel.OutputModel(ipAddress).ChanOutputList[index].N_Gain.Value += val;
                                            if (ParamManagerCollection.DicParamManager[ipAddress].NotifyValueDic.ContainsKey(OutputViewModel.OutputModel(ipAddress).ChanOutputList[index].N_Gain))
                                                ParamManagerCollection.DicParamManager[ipAddress].NotifyValueDic[OutputViewModel.OutputModel(ipAddress).ChanOutputList[index].N_Gain].FieldInfo.NotSendToDevice = false;
                                        }
                                        ParamManagerCollection.DicParamManager[ipAddress].IndexDspParamDic[dataIndex].FieldInfo.NotSendToDevice = false;
                                    }
                                    else
                                    {
                                        ParamManagerCollection.DicParamManager[ipAddress].IndexDspParamDic[dataIndex].Value.Value = val;
                                    }
                                    ParamManagerCollection.DicParamManager[ipAddress].NotifyValueDic[ParamManagerCollection.DicParamManager[ipAddress].IndexDspParamDic[dataIndex].Value].FieldInfo.NotSendToDevice = false;
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Reassembles a level report split into packets of 1008 bytes. e.tag is the packet count
        /// and e.tag2 this packet's index. Each packet is copied to offset index × 1008 of the
        /// device's TotalLevelData, and when the last index arrives SetMeters decodes the filled
        /// prefix. Example: 3 packets with a 400-byte last one decode 2 × 1008 + 400 = 2416 bytes.
        /// Exceptions, such as a buffer too small for the offset, are swallowed.
        /// </summary>
        private void msgManager_LevelReported(object sender, NetEventArgs e)
        {
            try
            {
                if (IsLoadingParam)//如果是切换工程升级工程导致设备返回了电平信息先不让检测电平是否连通
                    return;//若不屏蔽将导致正在切换的电平显示为正常但断掉后为120
                if (e.IP.Equals(IPAddress.Parse("0.0.0.0")))
                {
                    Device device = DevManager.SearchedDevices.Values.FirstOrDefault(d => d.conTag == e.tag.ToString());
                    if (device != null)
                        e.IP = device.IPAddr;
                }
                int bytesLength = 1008;//1008个字节
                int totalCount = int.Parse(e.tag.ToString());//总共有多少个包
                int currentindex = int.Parse(e.tag2.ToString());//当前包的index
                byte[] data = (byte[])e.obj;
                int tempLength = currentindex * bytesLength;
                Array.ConstrainedCopy(data, 0, ParamManagerCollection.DicParamManager[ipAddress].TotalLevelData, tempLength, data.Length);//除了最后一包所有的包都是满的
                // The packet with the last index triggers decoding; the earlier slots hold
                // whatever was last copied there.
                if (currentindex == totalCount - 1)
                {
                    byte[] totalByte = new byte[currentindex * bytesLength + data.Length];
                    Array.ConstrainedCopy(ParamManagerCollection.DicParamManager[ipAddress].TotalLevelData, 0, totalByte, 0, totalByte.Length);
                    SetMeters(totalByte, int_totalInputLevelNum, int_totalOutputLevelNum);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 设置电表显示音源电平
        /// </summary>
        /// <param name="data"></param>
        /// <param name="inputNum"></param>
        /// <param name="outputNum"></param>
        private void SetMeters(byte[] data, int inputNum, int outputNum)
        {
            // Inputs are read from the start of the buffer and outputs from its end, two bytes per
            // channel, so any bytes between are skipped; with 2416 bytes and 8 outputs, outputs
            // start at 2400.
            for (int i = 0; i < inputNum; i++)
            {
                // The cast to short makes the value signed, so an int of 65535 becomes -1.
                float d = (short)DataConvert.BytesToInt(data, i * 2, 2);
                // Only the stored copy is clamped; the channel Level receives the raw reading.
                inputLevel[i] = d < noDataLevelVal ? noDataLevelVal : d;
                if ((bool)lockObject)
                {
                    inputSource.ChanInputList[i].Level = d;
                }
            }
            int tempLength = data.Length - outputNum * 2;
            for (int i = 0; i < outputNum; i++)
            {
                float d = (short)DataConvert.BytesToInt(data, tempLength + i * 2, 2);
                outputLevel[i] = d < noDataLevelVal ? noDataLevelVal : d;
                if ((bool)lockObject)
                {
                    outputSource.ChanOutputList[i].Level = d;
                }
            }
        }

        /// <summary>
        /// 设置电表显示音源电平 电平全遍历用
        /// </summary>
        /// <param name="val"></param>
        /// <param name="inputNum"></param>
        /// <param name="outputNum"></param>
        public void SetMetersByVal(float val, int inputNum, int outputNum)
        {
            // Writes one value to every channel, clamped only in the stored arrays; the channel
            // objects are written only while the flag in lockObject is true.
            for (int i = 0; i < inputNum; i++)
            {
                inputLevel[i] = val < noDataLevelVal ? noDataLevelVal : val;
                if ((bool)lockObject)
                {
                    inputSource.ChanInputList[i].Level = val;
                }
            }
            for (int i = 0; i < outputNum; i++)
            {
                outputLevel[i] = val < noDataLevelVal ? noDataLevelVal : val;
                if ((bool)lockObject)
                {
                    outputSource.ChanOutputList[i].Level = val;
                }
            }
        }
    }
}
