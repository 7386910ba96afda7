/*
 * Builds and keeps the parameter models for one DSP device, turns edits to those models into
 * device commands, and copies values between linked channel pairs. InitParam creates the models by
 * reflection from ConfigBase.DspConfigs and indexes their fields by a composite string key.
 * InitNotifyValue must run after InitParam: it maps each INotifyValue to its field info and
 * subscribes to its change events. A change then goes through Value_PropertyChanged,
 * SendNotifyValueToDevice, GetCommandDataByNotifyValue and CheckRouterParams. The shared flags
 * IsChangeBySelf and IsSendToDevice turn off sending while AnalysisTop loads device data or while
 * linked values are mirrored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using quadaNix.Config;
using quadaNix.GFigure.Models;
using quadaNix.Protocol;
using System.Net;
using quadaNix.Protocol.TagDataAnalysis;
using quadaNix.Protocol.DataStructs;
using System.ComponentModel;
using quadaNix.Common;
using System.Windows;
using System.Timers;
using System.Reflection;
using quadaNix.Theme.Language;

namespace UserRun.Models
{
    public partial class ParamManager
    {
        #region 成员

        /// <summary>
        /// Device this manager serves, set by InitParam; it is the key for the per-device tables in
        /// DSPParamConfigCollection, DevManager.OnlinedDevices, HelperCollection.DicMsgManager and
        /// CmdManager calls.
        /// </summary>
        public IPAddress DevIP;
        public tag_setup TagSetup;
        public Meter _Meter;
        public byte[] TotalLevelData = new byte[10080];
        public List<PageData> ListInputPageDta = new List<PageData>();
        public List<PageData> ListOutputPageData = new List<PageData>();
        public List<PageData> ListAutoMixerPageData = new List<PageData>();
        public List<PageData> ListMainMixerPageData = new List<PageData>();
        public EnumDeviceType_old DeviceType;
        /// <summary>
        /// Fires every 1000 ms once configured by InitSendAudioDataTimerWork, and each tick pushes
        /// the main mixer state through SendCheckMixerToDevice.
        /// </summary>
        Timer timerSendAudioData = new Timer();

        //控制相关方法是否显示打印相关信息
        public bool IsShowCmd = true;

        #region 缓存
        /// <summary>
        /// Every model created by InitParam, in creation order; InitNotifyValue walks this list to
        /// register change handlers.
        /// </summary>
        public List<BaseParam> DspParamList { get; private set; }
        /// <summary>
        /// Models grouped by their configured DspName; per-channel DSPs hold one entry per input
        /// channel, in channel order, and single DSPs hold one entry at position 0.
        /// </summary>
        public Dictionary<string, List<BaseParam>> DspParamDic
        { get; private set; }
        /// <summary>
        /// Field lookup by composite key: DspIndex, then FieldIndex padded to two digits, then for
        /// collection fields the first item index padded to two digits. DspIndex 12, field 5, item
        /// 3 gives "120503"; when two fields produce the same key, the first one added wins.
        /// </summary>
        public Dictionary<string, NotifyValueInfo> IndexDspParamDic
        { get; private set; }
        /// <summary>
        /// Created empty by InitParam and not filled in this class.
        /// </summary>
        public Dictionary<int, BaseParam> IndexToParamDic
        { get; private set; }

        /// <summary>
        /// Reverse map from a model value object to its field info, built by InitNotifyValue;
        /// GetCommandDataByNotifyValue returns false for any value missing from it.
        /// </summary>
        public Dictionary<INotifyValue, NotifyValueInfo> NotifyValueDic
        { get; private set; }

        /// <summary>
        /// When false, commands are still built but SendNotifyValueToDevice does not pass them to
        /// CmdManager.
        /// </summary>
        public bool IsSendToDevice = true;
        /// <summary>
        /// When false, SendNotifyValueToDevice returns at once without building a command;
        /// CheckRouterParams and AnalysisTop clear it around their own writes so those writes are
        /// not echoed back to the device.
        /// </summary>
        public bool IsChangeBySelf = true;
        /// <summary>
        /// Holds a boxed bool, because GetCommandDataByNotifyValue unboxes it with a (bool) cast;
        /// while it is true, linked-channel mirroring in CheckRouterParams is skipped.
        /// </summary>
        public object IsGroupValueChanged = false;

        #endregion
        #endregion

        #region 属性

        private int _CurrentInputChanIndex = 0;

        /// <summary>
        /// Setting a different value forwards it to the message manager registered for DevIP;
        /// setting the same value does nothing, so DevIP must have an entry in
        /// HelperCollection.DicMsgManager before a real change.
        /// </summary>
        public int CurrentInputChanIndex
        {
            get { return _CurrentInputChanIndex; }
            set
            {
                if (_CurrentInputChanIndex != value)
                {
                    _CurrentInputChanIndex = value;
                    HelperCollection.DicMsgManager[DevIP].NotifyCurrentInputChanChanged(value);
                }
            }
        }

        /// <summary>
        /// Works like CurrentInputChanIndex: it notifies only when the value actually changes,
        /// using the backing field declared further down.
        /// </summary>
        public int CurrentOutputChanIndex
        {
            get { return _CurrentOutputChanIndex; }
            set
            {
                if (_CurrentOutputChanIndex != value)
                {
                    _CurrentOutputChanIndex = value;
                    HelperCollection.DicMsgManager[DevIP].NotifyCurrentOutputChanChanged(value);
                }
            }
        }
        /// <summary>
        /// dsp参数与数据结构类型映射
        /// </summary>
        public Dictionary<DSPType, Type> TypeDic;
        private int _CurrentOutputChanIndex = 0;
        #endregion

        #region 方法
        /// <summary>
        /// 初始化参数集合
        /// </summary>
        public void InitParam(IPAddress devIp)
        {
            // Each call replaces all lookup tables, so calling it again throws away earlier models
            // and keys.
            DevIP = devIp;
            DspParamList = new List<BaseParam>();
            DspParamDic = new Dictionary<string, List<BaseParam>>();
            IndexToParamDic = new Dictionary<int, BaseParam>();
            IndexDspParamDic = new Dictionary<string, NotifyValueInfo>();

            // Model types are looked up in the assembly that defines BaseParam, by the namespace
            // prefix plus the configured DspType.
            Assembly assembly = Assembly.GetAssembly(typeof(BaseParam));

            foreach (DSPConfig dspCfg in ConfigBase.DspConfigs)
            {
                string dspTypeFullName = "UserRun.Models.Params." + dspCfg.DspType;

                //dsp类型是已实现界面的类型
                Type type = assembly.GetType(dspTypeFullName, false);
                // Configs whose type is not found are skipped completely and get no DspParamDic
                // entry.
                if (type != null)
                {
                    // A name already seen from an earlier config keeps its list, so several
                    // configs with one DspName add to the same list.
                    if (!DspParamDic.ContainsKey(dspCfg.DspName))
                    {
                        DspParamDic.Add(dspCfg.DspName, new List<BaseParam>());
                    }

                    // These names get a single model. The names listed in the else-if below get
                    // one model per input channel. A name found in neither list keeps an empty
                    // list in DspParamDic.
                    if (dspCfg.DspName == CommonData.Language.GoldenCratesControl ||
                        dspCfg.DspName == CommonData.Language.DiamondCratesControl ||
                        dspCfg.DspName == "主混通道" ||
                        dspCfg.DspName == "视频矩阵" ||
                        dspCfg.DspName == "信号源" ||
                        dspCfg.DspName == "通道路由" ||
                        dspCfg.DspName == CommonData.Language.Paraunit_uma64d ||
                        dspCfg.DspName == CommonData.Language.Paraunit_autouma ||
                        dspCfg.DspName == CommonData.Language.Paraunit_ben ||
                        dspCfg.DspName == CommonData.Language.WatchParams ||
                        dspCfg.DspName == "输出通道")
                    {
                        // InitData is called through reflection before any config property is
                        // copied in, so InitData cannot depend on Name, Tag or DspIndex.
                        BaseParam param = (BaseParam)assembly.CreateInstance(dspTypeFullName);

                        param.DevIP = devIp;

                        MethodInfo methodStruct = assembly.GetType(dspTypeFullName).GetMethod("InitData");
                        methodStruct.Invoke(param, null);

                        param.Name = dspCfg.DspName;
                        param.InputType = dspCfg.InputType;
                        param.InputTypeEn = dspCfg.InputTypeEn;
                        param.Tag = dspCfg.Tag;
                        param.TagEn = dspCfg.TagEn;
                        DspParamDic[dspCfg.DspName].Add(param);
                        // DspIndex must be set before CompileFiledList is read below, because each
                        // key is built from info.Param.DspIndex.
                        param.DspIndex = dspCfg.DspIndex;
                        DspParamList.Add(param);

                        // Registers every compiled field of the new model under its composite key;
                        // collection fields add their first item index so that collection items do
                        // not collide.
                        List<NotifyValueInfo> listnv = param.CompileFiledList;
                        foreach (NotifyValueInfo info in listnv)
                        {
                            // FieldIndex is padded to two digits so keys have a fixed layout:
                            // DspIndex 7 with field 3 gives "703" and field 12 gives "712".
                            string keyIndex = info.Param.DspIndex.ToString() +
                                    (info.FieldInfo.FieldIndex < 10 ? "0" + info.FieldInfo.FieldIndex.ToString() : info.FieldInfo.FieldIndex.ToString());
                            if (info.FieldInfo.Type == CompileFiledType.Collection)
                            {
                                int itemindex = info.FieldInfo.ItemIndexs[0];
                                keyIndex += itemindex < 10 ? "0" + itemindex.ToString() : itemindex.ToString();
                            }
                            if (!IndexDspParamDic.ContainsKey(keyIndex))
                            {
                                IndexDspParamDic.Add(keyIndex, info);
                            }
                        }

                    }
                    else if (dspCfg.DspName == CommonData.Language.ChannelEQ || dspCfg.DspName == CommonData.Language.OutputEQ ||
                        dspCfg.DspName == CommonData.Language.ChannelAGC || dspCfg.DspName == CommonData.Language.OutputAGC ||
                        dspCfg.DspName == CommonData.Language.DelayTime || dspCfg.DspName == CommonData.Language.GainFader ||
                        dspCfg.DspName == CommonData.Language.ChannelRouter || dspCfg.DspName == CommonData.Language.SignalSource ||
                        dspCfg.DspName == CommonData.Language.ScalingDown || dspCfg.DspName == CommonData.Language.AECSelector)
                    {
                        // One model per input channel, counted from the device's TOTALINPUTNUM.
                        // Channel i gets DspIndex = base + i, so with base 40 channel 3 is DSP 43;
                        // CheckRouterParams relies on this when it reaches a neighbour channel at
                        // dsp ± 1.
                        for (int i = 0; i < DSPParamConfigCollection.DicDSPParamConfig[DevIP].TOTALINPUTNUM; i++)
                        {
                            BaseParam param = (BaseParam)assembly.CreateInstance(dspTypeFullName);

                            param.DevIP = devIp;

                            MethodInfo methodStruct = assembly.GetType(dspTypeFullName).GetMethod("InitData");
                            methodStruct.Invoke(param, null);

                            param.Name = dspCfg.DspName;
                            param.InputType = dspCfg.InputType;
                            param.InputTypeEn = dspCfg.InputTypeEn;
                            param.Tag = dspCfg.Tag;
                            param.TagEn = dspCfg.TagEn;
                            DspParamDic[dspCfg.DspName].Add(param);
                            param.DspIndex = dspCfg.DspIndex + i;
                            // ChnnIndex is the zero-based channel number; single-instance models
                            // are left at their default ChnnIndex.
                            param.ChnnIndex = i;
                            DspParamList.Add(param);

                            // Same key registration as for single models; each channel's fields
                            // get a distinct key because its DspIndex differs.
                            List<NotifyValueInfo> listnv = param.CompileFiledList;
                            foreach (NotifyValueInfo info in listnv)
                            {
                                string keyIndex = info.Param.DspIndex.ToString() +
                                        (info.FieldInfo.FieldIndex < 10 ? "0" + info.FieldInfo.FieldIndex.ToString() : info.FieldInfo.FieldIndex.ToString());
                                if (info.FieldInfo.Type == CompileFiledType.Collection)
                                {
                                    int itemindex = info.FieldInfo.ItemIndexs[0];
                                    keyIndex += itemindex < 10 ? "0" + itemindex.ToString() : itemindex.ToString();
                                }
                                if (!IndexDspParamDic.ContainsKey(keyIndex))
                                {
                                    IndexDspParamDic.Add(keyIndex, info);
                                }
                            }
                        }
                    }
                }
            }

            // Configures the mixer timer after all models exist, because its handler reads
            // DspParamDic["主混通道"].
            InitSendAudioDataTimerWork();
        }



        private void InitSendAudioDataTimerWork()
        {
            // Interval in milliseconds, so one tick per second.
            timerSendAudioData.Interval = 1000;
            // Removing the handler before adding it keeps exactly one subscription when InitParam
            // runs more than once.
            timerSendAudioData.Elapsed -= new ElapsedEventHandler(timerSendAudioData_Elapsed);
            timerSendAudioData.Elapsed += new ElapsedEventHandler(timerSendAudioData_Elapsed);
        }

        void timerSendAudioData_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.SendCheckMixerToDevice();
        }

        /// <summary>
        /// 初始化参数类型影射
        /// </summary>
        public void InitDspTypeDic()
        {
            // Replaces any earlier map; AUTOMIXER is the only DSPType mapped to its struct type.
            TypeDic = new Dictionary<DSPType, Type>();

            TypeDic.Add(DSPType.AUTOMIXER, typeof(tag_automixer));
        }

        /// <summary>
        /// 由参数模型值转成发送到设备的字符串命令数据
        /// </summary>
        public bool GetCommandDataByNotifyValue(INotifyValue nv, object innerValue, out cmd_data cmdData)
        {
            // Only values registered by InitNotifyValue can be turned into commands; others yield
            // a default cmd_data and false.
            if (NotifyValueDic.ContainsKey(nv))
            {
                NotifyValueInfo info = NotifyValueDic[nv];
                // A null innerValue means "use the model's current value". For step-type values
                // the delta is sent instead: old value 10 and new value 13 send 3.
                if (innerValue == null)
                {
                    innerValue = info.Value.Value;
                    if (info.Value.IsSetp)
                    {
                        innerValue = Convert.ToInt32(info.Value.Value) - Convert.ToInt32(info.Value.OldValue);
                    }
                }

                #region 正常发送到设备的数据

                // Turns the value into the device's index array: collection item indexes first,
                // then the value, or the ints parsed from a string value.
                int[] indexes = null;
                if (indexes == null)
                {
                    indexes = GetIndex(info, innerValue);
                }
                // Channel of a per-channel model; it decides below which log wording is used.
                int chng = info.Param.ChnnIndex;
                int inputChn = 0;
                int mixChn = 0;
                // Mixer-type models store a flat cross-point index in indexes[0] and need at least
                // two elements, because indexes[1] is read.
                if ((info.Param is MainMixer || info.Param is AECSelector) || info.Param is VideoMixer)
                {
                    // Splits the flat index by INITTOTALINPUTNUM_MIXER. With 16 inputs, index 37
                    // gives input 5 and mix 2.
                    inputChn = indexes[0] % DSPParamConfigCollection.DicDSPParamConfig[DevIP].INITTOTALINPUTNUM_MIXER;
                    mixChn = indexes[0] / DSPParamConfigCollection.DicDSPParamConfig[DevIP].INITTOTALINPUTNUM_MIXER;
                    // Packs input into the low 8 bits and mix above them (<< binds tighter than
                    // |), so input 5 and mix 2 become 5 | 512 = 517; the value stays in the second
                    // element.
                    indexes = new int[] { inputChn | mixChn << 8, indexes[1] };
                }

                // The DSP index and field index address the parameter, and the index array carries
                // item positions plus the value.
                cmdData = new cmd_data(info.Param.DspIndex, (int)info.FieldInfo.FieldIndex, -1, indexes);

                #endregion

                #region 构建日志数据
                // The log text is built in the current language: 0 picks the Chinese InputType and
                // Tag, any other value picks their English fields.
                string logtitle = string.Empty;

                if (CommonData.CurrentLanguage == 0)
                {
                    //输入通道 / 输出通道 / 混音通道
                    if (!string.IsNullOrEmpty(info.Param.InputType))
                    {
                        logtitle += info.Param.InputType + "：";
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(info.Param.InputTypeEn))
                    {
                        logtitle += info.Param.InputTypeEn + "：";
                    }
                }


                if (CommonData.CurrentLanguage == 0)
                {
                    if (!string.IsNullOrEmpty(info.Param.Tag))
                    {
                        logtitle += info.Param.Tag + "：";
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(info.Param.TagEn))
                    {
                        logtitle += info.Param.TagEn + "：";
                    }
                }

                // Slot 0 holds the title, slot 1 the displayed value, slot 2 the hex of the
                // command bytes, slot 3 the channel number.
                string[] logvalues = new string[4];
                var t = "0";
                // An empty field name and the output delay or output gain fields show one optional
                // decimal place; all other fields are rounded to whole numbers.
                if (info.FieldInfo.ObjectFileName == string.Empty || info.FieldInfo.ObjectFileName == "输出延时时间" || info.FieldInfo.ObjectFileName == "输出增益" ||
                    info.FieldInfo.ObjectFileName == "Output delay" || info.FieldInfo.ObjectFileName == "Output gain")
                {
                    t = "0.#";
                }

                // Label texts come from the running WPF application's resources, so this method
                // needs Application.Current and those resource keys to be present.
                string qian = System.Windows.Application.Current.TryFindResource("InputChannel").ToString();
                string mid = System.Windows.Application.Current.TryFindResource("MixChannel").ToString();
                string hou = System.Windows.Application.Current.TryFindResource("And").ToString();
                // Per-channel models name their channel one-based in the title. EQ models with two
                // or more indexes also name the band from indexes[0] and show the value from
                // indexes[1].
                if (chng > -1)
                {
                    logvalues[3] = chng.ToString();
                    logtitle += qian + (chng + 1).ToString() + "：";
                    if ((info.Param is InEQ || info.Param is OutEQ) && indexes.Length >= 2)
                    {
                        if (CommonData.CurrentLanguage == 0)
                        {
                            logtitle += (indexes[0] + 1).ToString() + "段：";
                        }
                        else
                        {
                            logtitle += "Section" + (indexes[0] + 1).ToString();
                        }
                        // A positive DisplayDecimalOffset divides the raw value for display: raw
                        // 123 with offset 10 shows "12.3" under "0.#" and "12" under "0".
                        logvalues[1] = info.FieldInfo.DisplayDecimalOffset > 0 ? ((double)indexes[1] / info.FieldInfo.DisplayDecimalOffset).ToString(t) : indexes[1].ToString();
                    }
                    else
                    {
                        logvalues[1] = info.FieldInfo.DisplayDecimalOffset > 0 ? ((double)indexes[0] / info.FieldInfo.DisplayDecimalOffset).ToString(t) : indexes[0].ToString();
                    }
                }
                else if (indexes.Length >= 2)
                {
                    // Mixer models show the unpacked input and mix numbers, one-based; other
                    // models with two indexes treat indexes[0] as the channel.
                    if (info.Param is MainMixer || info.Param is VideoMixer)
                    {
                        logvalues[3] = inputChn.ToString();
                        logtitle += mid + (inputChn + 1).ToString() + " " + hou + (mixChn + 1).ToString() + "：";
                    }
                    else
                    {
                        logvalues[3] = indexes[0].ToString();
                        logtitle += qian + (indexes[0] + 1).ToString() + "：";
                    }
                    logvalues[1] = info.FieldInfo.DisplayDecimalOffset > 0 ? ((double)indexes[1] / info.FieldInfo.DisplayDecimalOffset).ToString(t) : indexes[1].ToString();

                }
                else
                {
                    // Single-index commands carry only the value, so no channel is added to the
                    // title.
                    logvalues[1] = info.FieldInfo.DisplayDecimalOffset > 0 ? ((double)indexes[0] / info.FieldInfo.DisplayDecimalOffset).ToString(t) : indexes[0].ToString();
                }

                // The field's own name ends the title, again in the language chosen by
                // CurrentLanguage.
                if (CommonData.CurrentLanguage == 0)
                {

                    if (!string.IsNullOrEmpty(info.FieldInfo.ObjectFileName))
                    {
                        logtitle += info.FieldInfo.ObjectFileName;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(info.FieldInfo.ObjectFileName_En))
                    {
                        logtitle += info.FieldInfo.ObjectFileName_En;
                    }
                }
                logvalues[0] = logtitle;

                //转成实际发送值结构
                MsgData msgTmp = new MsgData();
                // Wraps the command bytes in a set-device-parameter message; the hex of its
                // command form goes into the log values.
                msgTmp.messageType = MsgType.MSG_SET_DEVPARAM;
                if (indexes != null)
                {
                    msgTmp.data = cmdData.ToBytes();
                }
                byte[] msg = msgTmp.ToBytes();
                logvalues[2] = DataConvert.BytesToHex(msgTmp.ToCmdBytes());

                // Linked-channel mirroring runs on the message payload, which is
                // cmdData.ToBytes(), unless a group change is in progress.
                if ((bool)IsGroupValueChanged == false)
                {
                    CheckRouterParams(msgTmp.data);
                }
                return true;
                #endregion
            }
            else
            {
                // Unregistered values produce a default command; callers must check the return
                // value before using it.
                cmdData = default(cmd_data);
                return false;
            }
        }

        private void PrintOnShowCmdWindow(string[] logvalues)
        {
        }

        /// <summary>
        /// Copies a just-changed value to the paired channel when the two channels are linked.
        /// Channels pair as 0 and 1, 2 and 3, and so on, and the pair's Link flag sits on the odd
        /// channel. Every mirrored write is wrapped in IsChangeBySelf = false, so
        /// SendNotifyValueToDevice does not build or send a command for it, and mirroring does not
        /// recurse.
        /// </summary>
        private void CheckRouterParams(byte[] cmdData)
        {
            if (cmdData != null)
            {
                // Payload layout read here: bytes 0-1 DSP index, bytes 2-3 field index, then
                // either the value at byte 4, or an item index at bytes 4-5 and the value at byte
                // 6.
                int dsp = DataConvert.BytesToInt(cmdData, 0, 2);//DSP序号
                // Changes to the main mixer, channel router and video matrix DSPs are never
                // mirrored.
                if (dsp == ((this.DspParamDic["主混通道"])[0].DspIndex) || dsp == ((this.DspParamDic["通道路由"])[0].DspIndex) ||
                    dsp == ((this.DspParamDic["视频矩阵"])[0].DspIndex))
                {
                    return;
                }
                int ind = DataConvert.BytesToInt(cmdData, 2, 2);//命令序号
                // The key without an item part matches only simple fields; collection fields were
                // registered with an extra item suffix and go to the else branch below.
                string dicIndex = dsp.ToString() + (ind < 10 ? ('0' + ind.ToString()) : ind.ToString());
                if (IndexDspParamDic.ContainsKey(dicIndex))
                {
                    // Simple field on an output-channel model: the partner is the adjacent DSP
                    // index, because per-channel models have consecutive DspIndex values.
                    if (this.IndexDspParamDic[dicIndex].Param.InputType == "输出通道")
                    {
                        OutputSource styleDsp = (OutputSource)this.DspParamDic["输出通道"][0];
                        int value = System.BitConverter.ToInt16(cmdData, 4);
                        int chIndex = this.IndexDspParamDic[dicIndex].Param.ChnnIndex;
                        // Even channel 2 looks at channel 3's Link flag and writes to DSP dsp + 1;
                        // odd channel 3 looks at its own flag and writes to dsp - 1.
                        if (chIndex % 2 == 0)
                        {
                            int linkChanIndex = chIndex + 1;
                            if (styleDsp.ChanOutputList[linkChanIndex].Link)
                            {
                                dicIndex = (dsp + 1).ToString() + (ind < 10 ? '0' + ind.ToString() : ind.ToString());
                                if (IndexDspParamDic.ContainsKey(dicIndex))
                                {
                                    // Clearing IsChangeBySelf around the write lets the model
                                    // update its UI value without a second command going to the
                                    // device.
                                    IsChangeBySelf = false;
                                    IndexDspParamDic[dicIndex].Value.Value = value;
                                    IsChangeBySelf = true;
                                }
                            }
                        }
                        else
                        {
                            int linkChanIndex = chIndex - 1;
                            if (styleDsp.ChanOutputList[chIndex].Link)
                            {
                                dicIndex = (dsp - 1).ToString() + (ind < 10 ? '0' + ind.ToString() : ind.ToString());
                                if (IndexDspParamDic.ContainsKey(dicIndex))
                                {
                                    IsChangeBySelf = false;
                                    IndexDspParamDic[dicIndex].Value.Value = value;
                                    IsChangeBySelf = true;
                                }
                            }
                        }
                    }
                    else if (this.IndexDspParamDic[dicIndex].Param.InputType == "输入通道")
                    {
                        // Same pairing for input-channel models, using the Link flags in the
                        // signal-source model's ChanInputList.
                        InputSource styleDsp = (InputSource)this.DspParamDic["信号源"][0];
                        int value = System.BitConverter.ToInt16(cmdData, 4);
                        int chIndex = this.IndexDspParamDic[dicIndex].Param.ChnnIndex;
                        if (chIndex % 2 == 0)
                        {
                            int linkChanIndex = chIndex + 1;
                            if (styleDsp.ChanInputList[linkChanIndex].Link)
                            {
                                dicIndex = (dsp + 1).ToString() + (ind < 10 ? '0' + ind.ToString() : ind.ToString());
                                if (IndexDspParamDic.ContainsKey(dicIndex))
                                {
                                    IsChangeBySelf = false;
                                    IndexDspParamDic[dicIndex].Value.Value = value;
                                    IsChangeBySelf = true;
                                }
                            }
                        }
                        else
                        {
                            int linkChanIndex = chIndex - 1;
                            if (styleDsp.ChanInputList[chIndex].Link)
                            {
                                dicIndex = (dsp - 1).ToString() + (ind < 10 ? '0' + ind.ToString() : ind.ToString());
                                if (IndexDspParamDic.ContainsKey(dicIndex))
                                {
                                    IsChangeBySelf = false;
                                    IndexDspParamDic[dicIndex].Value.Value = value;
                                    IsChangeBySelf = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Models whose Chinese InputType matched neither name are matched on the
                        // English InputTypeEn instead. Here the partner is found by searching for
                        // an entry with the partner channel and the same type names, not by dsp ±
                        // 1.
                        int value = System.BitConverter.ToInt16(cmdData, 4);
                        if (IndexDspParamDic[dicIndex].Param.InputTypeEn == "Input Channel")
                        {
                            InputSource styleDsp = (InputSource)this.DspParamDic["信号源"][0];
                            if (styleDsp != null)
                            {
                                int chIndex = this.IndexDspParamDic[dicIndex].Param.ChnnIndex;
                                if (chIndex % 2 == 0)
                                {
                                    int linkChanIndex = chIndex + 1;
                                    if (styleDsp.ChanInputList[linkChanIndex].Link)
                                    {
                                        // Returns the first matching entry. When nothing matches,
                                        // the default pair has a null Key and nothing is written.
                                        var key = IndexDspParamDic.FirstOrDefault(c => c.Value.Param.ChnnIndex == linkChanIndex &&
                                          c.Value.Param.InputType == IndexDspParamDic[dicIndex].Param.InputType &&
                                           c.Value.Param.InputTypeEn == IndexDspParamDic[dicIndex].Param.InputTypeEn);
                                        // The partner key is rebuilt from the found model's
                                        // DspIndex and the same field index, so only the same
                                        // field is mirrored.
                                        if (key.Key != null)
                                        {
                                            dicIndex = key.Value.Param.DspIndex.ToString() + (ind < 10 ? '0' + ind.ToString() : ind.ToString());
                                            if (IndexDspParamDic.ContainsKey(dicIndex))
                                            {
                                                IsChangeBySelf = false;
                                                IndexDspParamDic[dicIndex].Value.Value = value;
                                                IsChangeBySelf = true;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    int linkChanIndex = chIndex - 1;
                                    if (styleDsp.ChanInputList[chIndex].Link)
                                    {
                                        var key = IndexDspParamDic.FirstOrDefault(c => c.Value.Param.ChnnIndex == linkChanIndex &&
                                          c.Value.Param.InputType == IndexDspParamDic[dicIndex].Param.InputType &&
                                           c.Value.Param.InputTypeEn == IndexDspParamDic[dicIndex].Param.InputTypeEn);

                                        if (key.Key != null)
                                        {
                                            dicIndex = key.Value.Param.DspIndex.ToString() + (ind < 10 ? '0' + ind.ToString() : ind.ToString());
                                            if (IndexDspParamDic.ContainsKey(dicIndex))
                                            {
                                                IsChangeBySelf = false;
                                                IndexDspParamDic[dicIndex].Value.Value = value;
                                                IsChangeBySelf = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (IndexDspParamDic[dicIndex].Param.InputTypeEn == "Output Channel")
                        {
                            // Output-channel version of the search-based pairing above, using the
                            // Link flags in the output-channel model's ChanOutputList.
                            OutputSource styleDsp = (OutputSource)this.DspParamDic["输出通道"][0];
                            if (styleDsp != null)
                            {
                                int chIndex = this.IndexDspParamDic[dicIndex].Param.ChnnIndex;
                                if (chIndex % 2 == 0)
                                {
                                    int linkChanIndex = chIndex + 1;
                                    if (styleDsp.ChanOutputList[linkChanIndex].Link)
                                    {
                                        var key = IndexDspParamDic.FirstOrDefault(c => c.Value.Param.ChnnIndex == linkChanIndex &&
                                           c.Value.Param.InputType == IndexDspParamDic[dicIndex].Param.InputType &&
                                           c.Value.Param.InputTypeEn == IndexDspParamDic[dicIndex].Param.InputTypeEn);
                                        if (key.Key != null)
                                        {
                                            dicIndex = key.Value.Param.DspIndex.ToString() + (ind < 10 ? '0' + ind.ToString() : ind.ToString());
                                            if (IndexDspParamDic.ContainsKey(dicIndex))
                                            {
                                                IsChangeBySelf = false;
                                                IndexDspParamDic[dicIndex].Value.Value = value;
                                                IsChangeBySelf = true;
                                            }
                                        }
                                    }
                                }
                                else
                                {

                                    int linkChanIndex = chIndex - 1;
                                    if (styleDsp.ChanOutputList[chIndex].Link)
                                    {
                                        var key = IndexDspParamDic.FirstOrDefault(c => c.Value.Param.ChnnIndex == linkChanIndex &&
                                          c.Value.Param.InputType == IndexDspParamDic[dicIndex].Param.InputType &&
                                           c.Value.Param.InputTypeEn == IndexDspParamDic[dicIndex].Param.InputTypeEn);
                                        if (key.Key != null)
                                        {
                                            dicIndex = key.Value.Param.DspIndex.ToString() + (ind < 10 ? '0' + ind.ToString() : ind.ToString());
                                            if (IndexDspParamDic.ContainsKey(dicIndex))
                                            {
                                                IsChangeBySelf = false;
                                                IndexDspParamDic[dicIndex].Value.Value = value;
                                                IsChangeBySelf = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else//增益包
                {
                    // Collection field: bytes 4-5 are the item index, here treated as the channel,
                    // and they complete the key as a two-digit suffix.
                    int chIndex = DataConvert.BytesToInt(cmdData, 4, 2);
                    string tmpdicIndex = dicIndex;
                    // tmpdicIndex keeps the key without the item part, so the partner's item index
                    // can be appended to it later.
                    dicIndex += (chIndex < 10 ? '0' + chIndex.ToString() : chIndex.ToString());
                    if (IndexDspParamDic.ContainsKey(dicIndex))
                    {
                        // These field indexes of the signal-source and output-channel DSPs are
                        // never mirrored.
                        if ((this.DspParamDic["信号源"][0].DspIndex == dsp &&
                                (IndexDspParamDic[dicIndex].FieldInfo.FieldIndex == 11 || IndexDspParamDic[dicIndex].FieldInfo.FieldIndex == 8)) ||
                            (this.DspParamDic["输出通道"][0].DspIndex == dsp &&
                                (IndexDspParamDic[dicIndex].FieldInfo.FieldIndex == 7 || IndexDspParamDic[dicIndex].FieldInfo.FieldIndex == 3)))
                        {
                            return;
                        }
                        // Output-channel collection: the partner is the neighbouring item of the
                        // same DSP and field, not a neighbouring DSP.
                        if (this.IndexDspParamDic[dicIndex].Param.InputType == "输出通道")
                        {
                            OutputSource styleDsp = (OutputSource)this.DspParamDic["输出通道"][0];
                            // The value for collection packets follows the item index, at byte 6.
                            int value = System.BitConverter.ToInt16(cmdData, 6);
                            if (chIndex % 2 == 0)
                            {
                                int linkChanIndex = chIndex + 1;
                                if (styleDsp.ChanOutputList[linkChanIndex].Link)
                                {
                                    // Item 4 pairs with item 5 and item 5 with item 4; each is
                                    // padded to two digits to form the partner key.
                                    tmpdicIndex += linkChanIndex < 10 ? '0' + linkChanIndex.ToString() : linkChanIndex.ToString();
                                    if (IndexDspParamDic.ContainsKey(tmpdicIndex))
                                    {
                                        // Nothing is copied when the partner field's name is
                                        // "郅Strlink" and this channel's GroupIndex is not -1.
                                        if (IndexDspParamDic[tmpdicIndex].FieldInfo.FieldName == "郅Strlink" && styleDsp.ChanOutputList[chIndex].GroupIndex != -1)
                                        {
                                            return;
                                        }
                                        IsChangeBySelf = false;
                                        IndexDspParamDic[tmpdicIndex].Value.Value = value;
                                        IsChangeBySelf = true;
                                    }
                                }
                            }
                            else
                            {
                                int linkChanIndex = chIndex - 1;
                                if (styleDsp.ChanOutputList[chIndex].Link)
                                {
                                    tmpdicIndex += linkChanIndex < 10 ? '0' + linkChanIndex.ToString() : linkChanIndex.ToString();
                                    if (IndexDspParamDic.ContainsKey(tmpdicIndex))
                                    {
                                        if (IndexDspParamDic[tmpdicIndex].FieldInfo.FieldName == "郅Strlink" && styleDsp.ChanOutputList[chIndex].GroupIndex != -1)
                                        {
                                            return;
                                        }
                                        IsChangeBySelf = false;
                                        IndexDspParamDic[tmpdicIndex].Value.Value = value;
                                        IsChangeBySelf = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // All other collection fields are treated as input-side, with Link
                            // flags taken from the signal-source model.
                            InputSource styleDsp = (InputSource)this.DspParamDic["信号源"][0];
                            int value = System.BitConverter.ToInt16(cmdData, 6);
                            // Field 5 on a per-channel model pairs by the model's own channel
                            // number and the neighbouring DSP, keeping the same item index; the
                            // byte-4 item index is not the channel here.
                            if (ind == 5 && IndexDspParamDic[dicIndex].Param.ChnnIndex != -1)
                            {
                                int linkFlagIndex = 0;
                                int linkDsp = 0;
                                int paramChnIndex = IndexDspParamDic[dicIndex].Param.ChnnIndex;
                                // Even channel c links to c + 1 at dsp + 1; odd channel c links to
                                // c - 1 at dsp - 1. Both cases read the Link flag of the odd
                                // channel.
                                if (paramChnIndex % 2 == 0)
                                {
                                    linkFlagIndex = paramChnIndex + 1;
                                    linkDsp = dsp + 1;
                                }
                                else
                                {
                                    linkFlagIndex = paramChnIndex;
                                    linkDsp = dsp - 1;
                                }
                                if (styleDsp.ChanInputList[linkFlagIndex].Link)
                                {
                                    // The partner key reuses the item index from the packet, so
                                    // the same item on the linked channel's DSP is updated.
                                    int itemIndex = DataConvert.BytesToInt(cmdData, 4, 2);
                                    tmpdicIndex = linkDsp.ToString() + (ind < 10 ? '0' + ind.ToString() : ind.ToString());
                                    tmpdicIndex += itemIndex < 10 ? '0' + itemIndex.ToString() : itemIndex.ToString();
                                    NotifyValueInfo linkInfo;
                                    if (IndexDspParamDic.TryGetValue(tmpdicIndex, out linkInfo))
                                    {
                                        IsChangeBySelf = false;
                                        linkInfo.Value.Value = value;
                                        IsChangeBySelf = true;
                                    }
                                }
                            }
                            else
                            {
                                // Any other input collection field pairs neighbouring items of the
                                // same DSP and field, as in the output case.
                                if (chIndex % 2 == 0)
                                {
                                    int linkChanIndex = chIndex + 1;
                                    if (styleDsp.ChanInputList[linkChanIndex].Link)
                                    {
                                        tmpdicIndex += linkChanIndex < 10 ? '0' + linkChanIndex.ToString() : linkChanIndex.ToString();
                                        if (IndexDspParamDic.ContainsKey(tmpdicIndex))
                                        {
                                            // Unlike the output branch, the "郅Strlink" name check
                                            // looks at this channel's own field, not the
                                            // partner's.
                                            if (IndexDspParamDic[dicIndex].FieldInfo.FieldName == "郅Strlink" && styleDsp.ChanInputList[chIndex].GroupIndex != -1)
                                            {
                                                return;
                                            }
                                            IsChangeBySelf = false;
                                            IndexDspParamDic[tmpdicIndex].Value.Value = value;
                                            IsChangeBySelf = true;
                                        }
                                    }
                                }
                                else
                                {
                                    int linkChanIndex = chIndex - 1;
                                    if (styleDsp.ChanInputList[chIndex].Link)
                                    {
                                        tmpdicIndex += linkChanIndex < 10 ? '0' + linkChanIndex.ToString() : linkChanIndex.ToString();
                                        if (IndexDspParamDic.ContainsKey(tmpdicIndex))
                                        {
                                            if (IndexDspParamDic[dicIndex].FieldInfo.FieldName == "郅Strlink" && styleDsp.ChanInputList[chIndex].GroupIndex != -1)
                                            {
                                                return;
                                            }
                                            IsChangeBySelf = false;
                                            IndexDspParamDic[tmpdicIndex].Value.Value = value;
                                            IsChangeBySelf = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }


            }

        }


        /// <summary>
        /// 初始化参数的变化会发送到设备命令
        /// </summary>
        public void InitNotifyValue()
        {
            // Rebuilt on each call from DspParamList, so InitParam must run first; the first field
            // info seen for a value object is kept.
            NotifyValueDic = new Dictionary<INotifyValue, NotifyValueInfo>();
            foreach (BaseParam param in DspParamList)
            {
                List<NotifyValueInfo> list = param.CompileFiledList;
                foreach (NotifyValueInfo info in list)
                {
                    if (!NotifyValueDic.ContainsKey(info.Value))
                    {
                        NotifyValueDic.Add(info.Value, info);
                    }

                    // Fields marked NotSendToDevice get no handler, so editing them never reaches
                    // the device.
                    if (!info.FieldInfo.NotSendToDevice)
                    {
                        // Removing before adding keeps one handler per value when this method runs
                        // again.
                        info.Value.PropertyChanged -= Value_PropertyChanged;
                        info.Value.PropertyChanged += Value_PropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Every registered value change comes through here; it checks NotSendToDevice again before
        /// sending.
        /// </summary>
        void Value_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            INotifyValue nv = sender as INotifyValue;
            if (nv != null)
            {
                if (NotifyValueDic.ContainsKey(nv))
                {
                    NotifyValueInfo info = NotifyValueDic[nv];
                    if (!info.FieldInfo.NotSendToDevice)
                    {
                        SendNotifyValueToDevice(nv);
                    }
                }
            }
        }

        /// <summary>
        /// 发送响应的DSP参数到设备（参数变更后发送）
        /// </summary>
        public void SendNotifyValueToDevice(INotifyValue value)
        {
            cmd_data cmd;

            // IsChangeBySelf is tested first, so while it is false no command is built and
            // CheckRouterParams is not run.
            if (IsChangeBySelf && GetCommandDataByNotifyValue(value, out cmd))
            {

                if (IsSendToDevice)
                {
                    // A command goes out only when the device is in DevManager.OnlinedDevices with
                    // a non-null entry; otherwise the built command is dropped.
                    if (DevManager.OnlinedDevices.ContainsKey(DevIP))
                    {
                        if (DevManager.OnlinedDevices[DevIP] != null)
                        {
                            // Serial-port connections pass the device's conTag to CmdManager; any
                            // other connection type passes an empty string.
                            string tag = DevManager.OnlinedDevices[DevIP].ConnecttedType == Enum_CanConnectType.SERIALPORT ?
                            DevManager.OnlinedDevices[DevIP].conTag : string.Empty;
                            CmdManager.SetDspParam(DevIP, cmd.ToBytes(), tag);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 由参数模型值转成发送到设备的字符串命令数据
        /// </summary>
        public bool GetCommandDataByNotifyValue(INotifyValue nv, out cmd_data cmdData) { return GetCommandDataByNotifyValue(nv, null, out cmdData); }

        /// <summary>
        /// 根据索引格式转成设备认识的int数组
        /// </summary>
        private int[] GetIndex(NotifyValueInfo nvinfo, object innerValue)
        {
            // Builds the device's index array. A simple field gives [value]. A collection field
            // with ItemIndexs [2] and value 7 gives [2, 7]. A collection field with a string value
            // gives its item indexes followed by the ints from MyConvert.StrTo4IntArray.
            int[] indexes = null;
            int[] indexes2 = null;
            if (nvinfo.FieldInfo.Type == CompileFiledType.Simple)
            {
                indexes = new int[1];
            }
            else if (nvinfo.FieldInfo.Type == CompileFiledType.Collection)
            {
                // A string value supplies several trailing ints, so the array is sized for all of
                // them instead of one value slot.
                if (innerValue is string)
                {
                    indexes2 = MyConvert.StrTo4IntArray(innerValue.ToString());
                    indexes = new int[nvinfo.FieldInfo.ItemIndexs.Length + indexes2.Length];
                }
                else
                {
                    indexes = new int[nvinfo.FieldInfo.ItemIndexs.Length + 1];
                }
                for (int i = 0; i < nvinfo.FieldInfo.ItemIndexs.Length; i++)
                {
                    indexes[i] = nvinfo.FieldInfo.ItemIndexs[i];
                }


            }
            // String results fill the tail of the array; otherwise the value is converted with
            // Convert.ToInt32 into the last slot.
            if (innerValue is string && indexes2 != null)
            {
                Array.ConstrainedCopy(indexes2, 0, indexes, indexes.Length - indexes2.Length, indexes2.Length);
            }
            else
            {
                indexes[indexes.Length - 1] = Convert.ToInt32(innerValue);

            }

            return indexes;
        }

        /// <summary>
        /// Loads a device parameter snapshot into the models with both sending and self-change
        /// handling turned off, so the load sends nothing back to the device.
        /// </summary>
        public void AnalysisTop(IPAddress ip, tag_setup tagParams)
        {
            try
            {
                // Both flags are cleared before loading, so value changes raised by FillParams
                // neither build commands nor mirror linked channels.
                IsSendToDevice = false;
                IsChangeBySelf = false;

                if (ip == null)
                {
                    DSPParamConfigCollection.DicDSPParamConfig[ip].LOCALOUTPUTNUM = DSPParamConfigCollection.DicDSPParamConfig[ip].INITLOCALOUTPUTNUM;
                    DSPParamConfigCollection.DicDSPParamConfig[ip].LOCALINPUTNUM = DSPParamConfigCollection.DicDSPParamConfig[ip].INITLOCALINPUTNUM;
                    DSPParamConfigCollection.DicDSPParamConfig[ip].DANTEINPUTNUM = DSPParamConfigCollection.DicDSPParamConfig[ip].INITDANTEINPUTNUM;
                    DSPParamConfigCollection.DicDSPParamConfig[ip].DANTEOUTPUTNUM = DSPParamConfigCollection.DicDSPParamConfig[ip].INITDANTEOUTPUTNUM;
                }
                // Any exception during the load is swallowed, and the finally block still runs.
                AnalysisVertex(tagParams);
            }
            catch (Exception)
            {

            }
            finally
            {
                // IsChangeBySelf is always restored. IsSendToDevice is turned back on only when
                // DevIP is online and the snapshot came from DevIP; in every other case it stays
                // false.
                IsChangeBySelf = true;
                if (DevManager.OnlinedDevices.ContainsKey(DevIP) && DevManager.OnlinedDevices[DevIP] != null)
                {
                    if (DevIP.Equals(ip))
                    {
                        IsSendToDevice = true;
                    }
                }
            }
        }

        /// <summary>
        /// Sends the current main mixer state as a check-mixer packet; any error, such as a missing
        /// main mixer model, is swallowed.
        /// </summary>
        public void SendCheckMixerToDevice()
        {
            try
            {
                // FillAudioStruct builds the device struct from the model; here it is expected to
                // be a tag_sMixer.
                tag_sMixer mixer = (tag_sMixer)DspParamDic["主混通道"][0].FillAudioStruct();
                CmdManager.SetCheckMixerData(DevIP, mixer);
            }
            catch (Exception)
            {
            }
        }

        public void StartSendCheckMixerData()
        {
        }

        public void StopSendCheckMixerData()
        {
        }


        /// <summary>
        /// Sets the mixer counts for the device's product type, then fills the main mixer model
        /// from the snapshot.
        /// </summary>
        public void AnalysisVertex(tag_setup tagParams)
        {
            // A device that is not online keeps pro_none and therefore uses the default counts.
            Enum_ProductType eType = Enum_ProductType.pro_none;
            if (DevManager.OnlinedDevices.ContainsKey(DevIP))
            {
                eType = DevManager.OnlinedDevices[DevIP].DeviceType;
            }
            int localoutcafnum = 0, dueOutputNum = 0;
            // Per-product counts: uma44d uses 6 and 2; uma, uma32d and ben use 4 and 1; uma64d
            // uses 0 and 0; any other type uses 4 and 2.
            switch (eType)
            {
                case Enum_ProductType.pro_uma44d:
                    localoutcafnum = 6;
                    dueOutputNum = 2;
                    break;
                case Enum_ProductType.pro_uma:
                case Enum_ProductType.pro_uma32d:
                case Enum_ProductType.pro_ben:
                    localoutcafnum = 4;
                    dueOutputNum = 1;
                    break;
                case Enum_ProductType.pro_uma64d:
                    localoutcafnum = 0;
                    dueOutputNum = 0;
                    break;
                default:
                    localoutcafnum = 4;
                    dueOutputNum = 2;
                    break;
            }
            // The counts must be applied before FillParams so the mixer model is filled against
            // the matching configuration.
            DSPParamConfigCollection.DicDSPParamConfig[DevIP].SetMixerDiscount(localoutcafnum, dueOutputNum);
            DspParamDic["主混通道"][0].FillParams(tagParams.mainmixer);
        }

        /// <summary>
        /// Fills the single video matrix model from the given struct; InitParam must have created
        /// the "视频矩阵" entry.
        /// </summary>
        public void AnalysisVideoMixer(tag_videoXixer tag_Mixer)
        {
            DspParamDic["视频矩阵"][0].FillParams(tag_Mixer);
        }
        #endregion
    }
}
