using quadaNix.Common;
using quadaNix.Config;
using quadaNix.Protocol;
using quadaNix.Protocol.DataStructs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Timers;
using System.Windows;
using quadaNix.Common.Helper.ControlsHelper.UserRunEx;
using quadaNix.GFigure.Models;

namespace UserRun.Models
{
    public class ParamManager
    {
        public IPAddress DevIP;
        public tag_setup TagSetup;
        public Meter _Meter;

        public List<BaseParam> DspParamList { get; private set; }//所有DSP参数
        /// <summary>
        /// Maps a module name to its instances. For multi-channel modules, list position equals
        /// ChnnIndex.
        /// </summary>
        public Dictionary<String, List<BaseParam>> DspParamDic { get; private set; }

        /// <summary>
        /// Maps a key built from DspIndex, field index and optional item index (see InitParam) to
        /// the field it names.
        /// </summary>
        public Dictionary<String, NotifyValueInfo> IndexDspParamDic { get; private set; }

        public Dictionary<int, BaseParam> IndexToParamDic { get; private set; }

        /// <summary>
        /// Maps each bound value instance to its field info; filled by InitNotifyValue.
        /// </summary>
        public Dictionary<INotifyValue, NotifyValueInfo> NotifyValueDic { get; private set; }
        public bool IsShowCmd = true;



        /// <summary>
        /// 100ms Meter 电平数据
        /// </summary>
        public byte[] TotalLevelData;

        public List<PageData> ListInputPageDta;
        public List<PageData> ListOutputPageData;
        public List<PageData> ListAutoMixerPageData;
        public List<PageData> ListMainMixerPageData;

        private int _CurrentInputChanIndex;
        public int CurrentInputChanIndex
        {
            get { return _CurrentInputChanIndex; }
            set
            {
                // The message manager is notified only on an actual change. DevIP must already be
                // set and have an entry in DicMsgManager.
                if (_CurrentInputChanIndex != value)
                {
                    _CurrentInputChanIndex = value;
                    HelperCollection.DicMsgManager[DevIP].NotifyCurrentInputChanChanged(value);
                }
            }
        }

        private int _CurrentOutputChanIndex;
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

        public EnumDeviceType_old DeviceType;




        System.Timers.Timer _timerSendCheckMixer = new System.Timers.Timer();


        /// <summary>
        /// 初始化定时器
        /// </summary>
        private void initSendMixersTimer()
        {
            // One second between sends. No SynchronizingObject is set, so Elapsed runs on a
            // thread-pool thread rather than the UI thread.
            _timerSendCheckMixer.Interval = 1000;
            _timerSendCheckMixer.Elapsed -= timerSendCheckMixer_Elapsed;
            _timerSendCheckMixer.Elapsed += timerSendCheckMixer_Elapsed;
        }


        /// <summary>
        /// 每间隔1秒 发送CheckMixer数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timerSendCheckMixer_Elapsed(object sender, ElapsedEventArgs e)
        {
            SendCheckMixerToDevice();
        }


        /// <summary>
        /// 初始化参数
        /// </summary>
        public void InitParam(System.Net.IPAddress devIp)
        {
            DevIP = devIp;
            DspParamList = new List<BaseParam>();
            DspParamDic = new Dictionary<String, List<BaseParam>>();
            IndexToParamDic = new Dictionary<int, BaseParam>();
            IndexDspParamDic = new Dictionary<string, NotifyValueInfo>();
            Assembly assembly = Assembly.GetAssembly(typeof(BaseParam));

            foreach (DSPConfig config in ConfigBase.DspConfigs)
            {
                // The tag_ type is looked up by name in the assembly that holds BaseParam. A
                // config whose type is absent there is skipped and gets no entry in DspParamDic.
                var typeName = "quadaNix.Protocol.DataStructs.tag_" + config.DspType;
                Type DspType = assembly.GetType(typeName);
                if (DspType == null)
                {
                    continue;
                }

                // There is one list per module name, and configs sharing a DspName append to the
                // same list. A name found in neither list below ends up with an empty list.
                if (!DspParamDic.ContainsKey(config.DspName))
                {
                    DspParamDic.Add(config.DspName, new List<BaseParam>());
                }

                // 单通道模块
                if (config.DspName == "INCOMMINGLINEGATE_MB" ||
                    config.DspName == "INCOMMINGLINEGATE_PGM" ||
                    config.DspName == "MAINMIXER" ||
                    config.DspName == "VIDEOMIXER" ||
                    config.DspName == "INPUTSOURCE" ||
                    config.DspName == "INCOMMINGMICGATE_MB" ||
                    config.DspName == "INCOMMINGMICGATE_PGM" ||
                    config.DspName == "BENINPUT" ||
                    config.DspName == "UMAINPUT" ||
                    config.DspName == "SIMPLE_PROCESS" ||
                    config.DspName == "OUTPUTSOURCE")
                {
                    // Single-channel modules get one instance that keeps the configured DspIndex;
                    // ChnnIndex is not set here.
                    BaseParam baseOj = (BaseParam)assembly.CreateInstance(typeName);
                    baseOj.DevIP = devIp;
                    MethodInfo method = assembly.GetType(typeName).GetMethod("BindCompileList");
                    // BindCompileList runs before CompileFiledList is read below, because the
                    // index keys are built from that list.
                    method.Invoke(baseOj, null);

                    baseOj.Name = config.DspName;
                    baseOj.InputType = config.InputType;
                    baseOj.InputTypeEn = config.InputTypeEn;
                    baseOj.Tag = config.Tag;
                    baseOj.TagEn = config.TagEn;
                    DspParamDic[config.DspName].Add(baseOj);
                    // DspIndex must be set before the key loop, which reads it through ccI.Param.
                    baseOj.DspIndex = config.DspIndex;


                    DspParamList.Add(baseOj);


                    List<NotifyValueInfo> ccList = baseOj.CompileFiledList;
                    foreach (NotifyValueInfo ccI in ccList)
                    {
                        // The key is DspIndex followed by FieldIndex padded to at least two
                        // digits, e.g. DspIndex 12 with field 5 gives "1205". AVTemp rebuilds keys
                        // the same way from command bytes, so both places must change together.
                        string index = ccI.Param.DspIndex.ToString() + (ccI.FieldInfo.FieldIndex < 10 ? "0" + ccI.FieldInfo.FieldIndex.ToString() : ccI.FieldInfo.FieldIndex.ToString());
                        // Collection fields also append their first item index, padded the same
                        // way, so item 3 turns "1205" into "120503".
                        if (ccI.FieldInfo.Type == CompileFiledType.Collection)
                        {
                            int iIndex = ccI.FieldInfo.ItemIndexs[0];
                            index += iIndex < 10 ? "0" + iIndex.ToString() : iIndex.ToString();
                        }

                        // On a duplicate key the first field registered keeps the entry, and later
                        // ones cannot be reached through this index.
                        if (!IndexDspParamDic.ContainsKey(index))
                        {
                            IndexDspParamDic.Add(index, ccI);
                        }
                    }
                }
                // 多通道
                else if (config.DspName == "LOCALINPUT_MB" ||
                    config.DspName == "LOCALINPUT_PGM" ||
                    config.DspName == "DANTEINPUT_MB" ||
                    config.DspName == "DANTEINPUT_PGM" ||
                    config.DspName == "LOCALOUTPUT_MB" ||
                    config.DspName == "LOCALOUTPUT_PGM" ||
                    config.DspName == "AUTOMIXERGATE_MB" ||
                    config.DspName == "AUTOMIXER" ||
                    config.DspName == "EQ")
                {
                    // Every multi-channel module, output modules included, gets TOTALINPUTNUM
                    // instances. They are added in channel order, so list position equals
                    // ChnnIndex.
                    for (int i = 0; i < quadaNix.Config.DSPParamConfigCollection.DicDSPParamConfig[DevIP].TOTALINPUTNUM; i++)
                    {
                        BaseParam baseOj = (BaseParam)assembly.CreateInstance(typeName);
                        baseOj.DevIP = devIp;
                        MethodInfo method = assembly.GetType(typeName).GetMethod("BindCompileList");
                        method.Invoke(baseOj, null);

                        baseOj.Name = config.DspName;
                        baseOj.InputType = config.InputType;
                        baseOj.InputTypeEn = config.InputTypeEn;
                        baseOj.Tag = config.Tag;
                        baseOj.TagEn = config.TagEn;
                        DspParamDic[config.DspName].Add(baseOj);

                        // Consecutive channels take consecutive DspIndex values, e.g. base 40
                        // gives 40, 41, 42. AVTemp relies on this when it reaches a linked partner
                        // at DspIndex plus or minus one.
                        baseOj.DspIndex = config.DspIndex + i;
                        baseOj.ChnnIndex = i;

                        DspParamList.Add(baseOj);

                        List<NotifyValueInfo> ccList = baseOj.CompileFiledList;
                        foreach (NotifyValueInfo ccI in ccList)
                        {
                            string index = ccI.Param.DspIndex.ToString() + (ccI.FieldInfo.FieldIndex < 10 ? "0" + ccI.FieldInfo.FieldIndex.ToString() : ccI.FieldInfo.FieldIndex.ToString());

                            if (ccI.FieldInfo.Type == CompileFiledType.Collection)
                            {
                                int iIndex = ccI.FieldInfo.ItemIndexs[0];
                                index += iIndex < 10 ? "0" + iIndex.ToString() : iIndex.ToString();
                            }
                            if (!IndexDspParamDic.ContainsKey(index))
                            {
                                IndexDspParamDic.Add(index, ccI);
                            }
                        }
                    }
                }
            }

            // Reattaches the Elapsed handler; the timer is not started here.
            initSendMixersTimer();
        }

        /// <summary>
        /// Only AUTOMIXER is mapped.
        /// </summary>
        public void InitDspTypeDic()
        {
            TypeDic = new Dictionary<DSPType, Type>();

            TypeDic.Add(DSPType.AUTOMIXER, typeof(tag_automixer));
        }

        /// <summary>
        /// Must run after InitParam, since it walks DspParamList. A value instance that is already
        /// present keeps its first NotifyValueInfo.
        /// </summary>
        public void InitNotifyValue()
        {
            NotifyValueDic = new Dictionary<INotifyValue, NotifyValueInfo>();

            foreach (BaseParam baseParam in DspParamList)
            {
                List<NotifyValueInfo> ccList = baseParam.CompileFiledList;
                foreach (NotifyValueInfo ccI in ccList)
                {
                    if (!NotifyValueDic.ContainsKey(ccI.Value))
                    {
                        NotifyValueDic.Add(ccI.Value, ccI);
                    }

                    if (!ccI.FieldInfo.NotSendToDevice)
                    {
                        // Removing before adding keeps a single subscription when this method runs
                        // more than once. Fields marked NotSendToDevice get no handler.
                        ccI.Value.PropertyChanged -= INotifyValue_PropertyChanged;
                        ccI.Value.PropertyChanged += INotifyValue_PropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// This runs for every subscribed value change, including changes made while loading device
        /// reports. SendNotifyValueToDevice filters those out through IsChangeBySelf.
        /// </summary>
        void INotifyValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            INotifyValue val = sender as INotifyValue;
            if (val != null)
            {
                if (NotifyValueDic.ContainsKey(val))
                {
                    NotifyValueInfo info = NotifyValueDic[val];
                    if (!info.FieldInfo.NotSendToDevice)
                    {
                        SendNotifyValueToDevice(val);
                    }
                }
            }
        }

        /// <summary>
        /// 发送数据到设备
        /// 通过notifyValue获取命令数据
        /// </summary>
        /// <param name="value"></param>
        public void SendNotifyValueToDevice(INotifyValue value)
        {
            cmd_data tmpResult;
            // The flag is tested first. This means GetCommandDataByNotifyValue, and the link
            // mirroring it triggers, run only for changes made on this side. Device-reported and
            // mirrored values are applied with the flag cleared.
            if (IsChangeBySelf && GetCommandDataByNotifyValue(value, out tmpResult)) //因为自我控制的变化值需要发送到设备
            {
                if (IsSendToDevice)
                {
                    // Without an online entry for DevIP the command is built but not sent. comTag
                    // is filled only for serial port connections.
                    if (DevManager.OnlinedDevices.ContainsKey(DevIP) && DevManager.OnlinedDevices[DevIP] != null)
                    {
                        string comTag = (DevManager.OnlinedDevices[DevIP].ConnecttedType == Enum_CanConnectType.SERIALPORT) ? DevManager.OnlinedDevices[DevIP].conTag : string.Empty;
                        CmdManager.SetDspParam(DevIP, tmpResult.ToBytes(), comTag);
                    }
                }
            }
        }

        /// <summary>
        /// 通过notifyValue获取命令数据
        /// </summary>
        /// <param name="nv"></param>
        /// <param name="cmdData"></param>
        /// <returns></returns>
        public bool GetCommandDataByNotifyValue(INotifyValue nv, out cmd_data cmdData)
        {
            return GetCommandDataByNotifyValue(nv, nv.Value, out cmdData);
        }
        /// <summary>
        /// 通过notifyValue获取命令数据
        /// </summary>
        /// <param name="nv"></param>
        /// <param name="cmdData"></param>
        /// <returns></returns>
        public bool GetCommandDataByNotifyValue(INotifyValue nv, object innerValue, out cmd_data cmdData)
        {
            if (NotifyValueDic.ContainsKey(nv))
            {
                NotifyValueInfo info = NotifyValueDic[nv];

                // A null innerValue falls back to the current value. Step fields send the
                // difference instead, so old 5 and new 8 send 3.
                if (innerValue == null)
                {
                    innerValue = info.Value.Value;
                    if (info.Value.IsSetp)
                    {
                        innerValue = Convert.ToInt32(info.Value.Value) - Convert.ToInt32(info.Value.OldValue);
                    }
                }

                int[] indexs = null;

                if (indexs == null)
                {
                    indexs = GetIndexs(info, innerValue);
                }

                int dxIndex = info.Param.ChnnIndex;
                int mixIndex = 0;
                int groupIndex = 0;
                // Mixer-style modules carry a flat index in indexs[0], which is split into mixer
                // and group. With INITTOTALINPUTNUM_MIXER at 16, index 35 gives mixer 3 and group
                // 2, packed as 3 | (2 << 8) = 515. The mixer number fits the low byte only while
                // that count stays at or below 256.
                if (info.Param is MainMixer || info.Param is AECSelector ||info.Param is VideoMixer)
                {
                    mixIndex = indexs[0] % quadaNix.Config.DSPParamConfigCollection.DicDSPParamConfig[DevIP].INITTOTALINPUTNUM_MIXER;
                    groupIndex = indexs[0] / quadaNix.Config.DSPParamConfigCollection.DicDSPParamConfig[DevIP].INITTOTALINPUTNUM_MIXER;

                    // The command here holds exactly two ints, the packed index and then the
                    // value. These fields therefore need GetIndexs to return at least two entries,
                    // as a Collection field does.
                    indexs = new int[2] { mixIndex | (groupIndex <<8), indexs[1] };
                }

                cmdData = new cmd_data(info.Param.DspIndex, (int)info.FieldInfo.FieldIndex, -1, indexs);

                // Builds the readable log text from the module label, tag, channel or mixer, and
                // field name. Each part is the Chinese text when CurrentLanguage is 0 and the
                // English text otherwise.
                String tmpStr = String.Empty;
                if (CommonData.CurrentLanguage == 0)
                {
                    if (!string.IsNullOrEmpty(info.Param.InputType))
                    {
                        tmpStr += info.Param.InputType + ": ";
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(info.Param.InputTypeEn))
                    {
                        tmpStr += info.Param.InputTypeEn + ": ";
                    }
                }
                if (CommonData.CurrentLanguage == 0)
                {
                    if (!string.IsNullOrEmpty(info.Param.Tag))
                    {
                        tmpStr += info.Param.Tag + ": ";
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(info.Param.TagEn))
                    {
                        tmpStr += info.Param.TagEn + ": ";
                    }
                }


                // Slot 0 holds the readable text, slot 1 the displayed value, slot 2 the command
                // bytes as hex, and slot 3 the zero-based channel or mixer index.
                String[] tmpSendToDeviceLog = new String[4];
                string strFormat = "0.##";
                // These fields display whole numbers; all others show up to two decimals, e.g.
                // 12.5.
                if (info.FieldInfo.ObjectFileName == "Sense"
                    || info.FieldInfo.ObjectFileName == "Threshold"
                    || info.FieldInfo.ObjectFileName == "压限门限"
                    || info.FieldInfo.ObjectFileName == "自动门限")
                {
                    strFormat = "0";
                }

                // ToString is called on the lookup result, so these three resource keys must exist
                // in the application resources.
                string strChn = Application.Current.TryFindResource("UserRun_SendChn").ToString();
                string strMixer = Application.Current.TryFindResource("UserRun_Mixer").ToString();
                string strGroup = Application.Current.TryFindResource("UserRun_Group").ToString();
                // dxIndex is ChnnIndex, which is set only for multi-channel modules. Channel
                // numbers are shown one-based, so ChnnIndex 0 reads as channel 1.
                if (dxIndex > -1)
                {
                    tmpSendToDeviceLog[3] = dxIndex.ToString();
                    tmpStr += strChn + (dxIndex + 1).ToString() + ": ";

                    // For EQ the first index is the band and the second the value, and band index
                    // 0 shows as band 1.
                    if ((info.Param is InEQ || info.Param is OutEQ) && indexs.Length >= 2)
                    {
                        if(CommonData.CurrentLanguage == 0)
                        {
                            tmpStr += (indexs[0] + 1).ToString() + "带";
                        }
                        else
                        {
                            tmpStr += "Band " + (indexs[0] + 1).ToString();
                        }
                        
                        // The raw value is divided by DisplayDecimalOffset when that is positive,
                        // so raw 125 with offset 10 shows as 12.5. With offset 0 the raw integer
                        // is shown.
                        tmpSendToDeviceLog[1] = info.FieldInfo.DisplayDecimalOffset > 0 ? ((Double)indexs[1] / info.FieldInfo.DisplayDecimalOffset).ToString(strFormat) : indexs[1].ToString();
                    }
                    else
                    {
                        tmpSendToDeviceLog[1] = info.FieldInfo.DisplayDecimalOffset > 0 ? ((Double)indexs[0] / info.FieldInfo.DisplayDecimalOffset).ToString(strFormat) : indexs[0].ToString();
                    }
                }
                else if (indexs.Length >= 2)
                {
                    // Mixers are labelled with the unpacked mixer and group, one-based. Other
                    // modules without a channel treat indexs[0] as the channel.
                    if (info.Param is MainMixer || info.Param is VideoMixer)
                    {
                        tmpSendToDeviceLog[3] = mixIndex.ToString();
                        tmpStr += strMixer + (mixIndex + 1).ToString() + ": " + strGroup + (groupIndex + 1).ToString() + ": ";
                    }
                    else
                    {
                        tmpSendToDeviceLog[3] = indexs[0].ToString();
                        tmpStr += strChn + (indexs[0] + 1).ToString() + ": ";
                    }
                    tmpSendToDeviceLog[1] = info.FieldInfo.DisplayDecimalOffset > 0 ? ((Double)indexs[1] / info.FieldInfo.DisplayDecimalOffset).ToString(strFormat) : indexs[1].ToString();
                }
                else
                {
                    tmpSendToDeviceLog[1] = info.FieldInfo.DisplayDecimalOffset > 0 ? ((Double)indexs[0] / info.FieldInfo.DisplayDecimalOffset).ToString(strFormat) : indexs[0].ToString();
                }

                if (CommonData.CurrentLanguage == 0)
                {
                    if (!string.IsNullOrEmpty(info.FieldInfo.ObjectFileName))
                        tmpStr += info.FieldInfo.ObjectFileName;
                }
                else
                {
                    if (!string.IsNullOrEmpty(info.FieldInfo.ObjectFileName_En))
                        tmpStr += info.FieldInfo.ObjectFileName_En;
                }

                tmpSendToDeviceLog[0] = tmpStr;

                MsgData tmpMsgData = new MsgData();
                tmpMsgData.messageType = MsgType.MSG_SET_DEVPARAM;
                if (indexs != null)
                {
                    tmpMsgData.data = cmdData.ToBytes();
                }
                Byte[] tmpBytes = tmpMsgData.ToBytes();
                tmpSendToDeviceLog[2] = DataConvert.BytesToHex(tmpMsgData.ToCmdBytes());

                // IsGroupValueChanged is an object cast to bool, so it must always hold a bool.
                // While it is true, link mirroring is skipped for this change.
                if (!(bool)IsGroupValueChanged)
                {
                    // Mirroring to the linked channel runs as a side effect of building the
                    // command, inside SendNotifyValueToDevice.
                    AVTemp(tmpMsgData.data);
                }

                return true;
            }

            // A value that is not registered produces an empty command and false, and nothing is
            // sent.
            cmdData = new cmd_data();
            return false;
        }

        /// <summary>
        /// Copies a changed value to the other channel of a linked pair. Channels pair as 0-1, 2-3
        /// and so on, and the Link flag is always read from the odd channel of the pair.
        /// </summary>
        private void AVTemp(byte[] srcData)
        {
            if (srcData != null)
            {
                int iDspIndex = DataConvert.BytesToInt(srcData, 0, 2);
                // Main mixer, incoming mic gate and video mixer changes are never mirrored. These
                // lookups require those modules to be configured, or indexing [0] throws.
                if (iDspIndex == DspParamDic["MAINMIXER"][0].DspIndex
                    || iDspIndex == DspParamDic["INCOMMINGMICGATE_MB"][0].DspIndex
                    || iDspIndex == DspParamDic["VIDEOMIXER"][0].DspIndex)
                {
                    return;
                }

                int iFiledIndex = DataConvert.BytesToInt(srcData, 2, 2);


                // Rebuilds a lookup key from the command bytes. Bytes 0-1 hold the module's
                // DspIndex and bytes 2-3 the field index, padded to two digits as in InitParam.
                // Keys built there for Simple fields have this shape, and their value sits at byte
                // 4.
                String iKey = iDspIndex.ToString() + (iFiledIndex < 10 ? "0" + iFiledIndex.ToString() : iFiledIndex.ToString());
                if (IndexDspParamDic.ContainsKey(iKey))
                {
                    #region "输出源"

                    if (IndexDspParamDic[iKey].Param.InputType == "输出源")
                    {
                        OutputSource outPut = (OutputSource)DspParamDic["OUTPUTSOURCE"][0];
                        // The Int16.MaxValue start is overwritten at once. The value is read as a
                        // signed 16-bit integer at byte 4.
                        int uWorld = Int16.MaxValue;
                        uWorld = BitConverter.ToInt16(srcData, 4);
                        int irem = IndexDspParamDic[iKey].Param.ChnnIndex;
                        // An even channel's partner is the next channel and an odd channel's
                        // partner is the previous one. The partner is reached through DspIndex
                        // plus or minus one, matching how InitParam numbers multi-channel
                        // instances.
                        if (irem % 2 == 0)
                        {
                            if (outPut.ChanOutputList[irem + 1].Link)
                            {
                                iKey = (iDspIndex + 1).ToString() + (iFiledIndex < 10 ? "0" + iFiledIndex.ToString() : iFiledIndex.ToString());

                                if (IndexDspParamDic.ContainsKey(iKey))
                                {
                                    // The flag is cleared while the partner is written, so the
                                    // partner's PropertyChanged neither sends a command nor
                                    // mirrors back. Afterwards it is set to true, not restored to
                                    // whatever it held before.
                                    IsChangeBySelf = false;
                                    IndexDspParamDic[iKey].Value.Value = uWorld;
                                    IsChangeBySelf = true;
                                }
                            }

                        }
                        else
                        {
                            if (outPut.ChanOutputList[irem].Link)
                            {
                                iKey = (iDspIndex - 1).ToString() + (iFiledIndex < 10 ? "0" + iFiledIndex.ToString() : iFiledIndex.ToString());


                                if (IndexDspParamDic.ContainsKey(iKey))
                                {
                                    IsChangeBySelf = false;
                                    IndexDspParamDic[iKey].Value.Value = uWorld;
                                    IsChangeBySelf = true;
                                }
                            }
                        }
                    }
                    #endregion

                    #region "输入源"
                    else if (IndexDspParamDic[iKey].Param.InputType == "输入源")
                    {
                        InputSource inPut = (InputSource)DspParamDic["INPUTSOURCE"][0];
                        int uWorld = Int16.MaxValue;
                        uWorld = BitConverter.ToInt16(srcData, 4);
                        int irem = IndexDspParamDic[iKey].Param.ChnnIndex;
                        if (irem % 2 == 0)
                        {
                            if (inPut.ChanInputList[irem + 1].Link)
                            {
                                iKey = (iDspIndex + 1).ToString() + (iFiledIndex < 10 ? "0" + iFiledIndex.ToString() : iFiledIndex.ToString());

                                if (IndexDspParamDic.ContainsKey(iKey))
                                {
                                    IsChangeBySelf = false;
                                    IndexDspParamDic[iKey].Value.Value = uWorld;
                                    IsChangeBySelf = true;
                                }
                            }

                        }
                        else
                        {
                            if (inPut.ChanInputList[irem].Link)
                            {
                                iKey = (iDspIndex - 1).ToString() + (iFiledIndex < 10 ? "0" + iFiledIndex.ToString() : iFiledIndex.ToString());


                                if (IndexDspParamDic.ContainsKey(iKey))
                                {
                                    IsChangeBySelf = false;
                                    IndexDspParamDic[iKey].Value.Value = uWorld;
                                    IsChangeBySelf = true;
                                }
                            }
                        }

                    }
                    #endregion

                    #region "Intercomm"
                    else if (IndexDspParamDic[iKey].Param.InputTypeEn == "Intercomm input")
                    {
                        InputSource pSource = (InputSource)DspParamDic["INPUTSOURCE"][0];

                        if (pSource != null)
                        {
                            int uWorld = Int16.MaxValue;
                            uWorld = BitConverter.ToInt16(srcData, 4);
                            int irem = IndexDspParamDic[iKey].Param.ChnnIndex;
                            if (irem % 2 == 0)
                            {
                                int iDx = irem + 1;
                                if (pSource.ChanInputList[iDx].Link)
                                {
                                    // Intercomm partners are located by channel number and by
                                    // matching module labels, not by DspIndex plus or minus one.
                                    // If nothing matches, the default pair has a null Key and
                                    // nothing is mirrored.
                                    var context = IndexDspParamDic.FirstOrDefault(c => c.Value.Param.ChnnIndex == iDx && c.Value.Param.InputType == IndexDspParamDic[iKey].Param.InputType && c.Value.Param.InputTypeEn == IndexDspParamDic[iKey].Param.InputTypeEn);
                                    if (context.Key != null)
                                    {
                                        iKey = context.Value.Param.DspIndex.ToString() + (iFiledIndex < 10 ? "0" + iFiledIndex.ToString() : iFiledIndex.ToString());

                                        if (IndexDspParamDic.ContainsKey(iKey))
                                        {
                                            IsChangeBySelf = false;
                                            IndexDspParamDic[iKey].Value.Value = uWorld;
                                            IsChangeBySelf = true;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                int iDx = irem - 1;
                                if (pSource.ChanInputList[irem].Link)
                                {
                                    var context = IndexDspParamDic.FirstOrDefault(c => c.Value.Param.ChnnIndex == iDx && c.Value.Param.InputType == IndexDspParamDic[iKey].Param.InputType && c.Value.Param.InputTypeEn == IndexDspParamDic[iKey].Param.InputTypeEn);
                                    if (context.Key != null)
                                    {
                                        iKey = context.Value.Param.DspIndex.ToString() + (iFiledIndex < 10 ? "0" + iFiledIndex.ToString() : iFiledIndex.ToString());

                                        if (IndexDspParamDic.ContainsKey(iKey))
                                        {
                                            IsChangeBySelf = false;
                                            IndexDspParamDic[iKey].Value.Value = uWorld;
                                            IsChangeBySelf = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    #endregion

                    #region "Intercomm Output"
                    else if (IndexDspParamDic[iKey].Param.InputTypeEn == "Intercomm Output")
                    {
                        OutputSource pSource = (OutputSource)DspParamDic["OUTPUTSOURCE"][0];
                        if (pSource != null)
                        {
                            int uWorld = Int16.MaxValue;
                            uWorld = BitConverter.ToInt16(srcData, 4);
                            int irem = IndexDspParamDic[iKey].Param.ChnnIndex;
                            if (irem % 2 == 0)
                            {
                                int iDx = irem + 1;
                                if (pSource.ChanOutputList[iDx].Link)
                                {
                                    var context = IndexDspParamDic.FirstOrDefault(c => c.Value.Param.ChnnIndex == iDx && c.Value.Param.InputType == IndexDspParamDic[iKey].Param.InputType && c.Value.Param.InputTypeEn == IndexDspParamDic[iKey].Param.InputTypeEn);
                                    if (context.Key != null)
                                    {
                                        iKey = context.Value.Param.DspIndex.ToString() + (iFiledIndex < 10 ? "0" + iFiledIndex.ToString() : iFiledIndex.ToString());

                                        if (IndexDspParamDic.ContainsKey(iKey))
                                        {
                                            IsChangeBySelf = false;
                                            IndexDspParamDic[iKey].Value.Value = uWorld;
                                            IsChangeBySelf = true;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                int iDx = irem - 1;
                                if (pSource.ChanOutputList[irem].Link)
                                {
                                    var context = IndexDspParamDic.FirstOrDefault(c => c.Value.Param.ChnnIndex == iDx && c.Value.Param.InputType == IndexDspParamDic[iKey].Param.InputType && c.Value.Param.InputTypeEn == IndexDspParamDic[iKey].Param.InputTypeEn);
                                    if (context.Key != null)
                                    {
                                        iKey = context.Value.Param.DspIndex.ToString() + (iFiledIndex < 10 ? "0" + iFiledIndex.ToString() : iFiledIndex.ToString());

                                        if (IndexDspParamDic.ContainsKey(iKey))
                                        {
                                            IsChangeBySelf = false;
                                            IndexDspParamDic[iKey].Value.Value = uWorld;
                                            IsChangeBySelf = true;
                                        }
                                    }

                                }
                            }
                        }
                    }
                    #endregion
                }

                #region "普通"
                else
                {
                    // For keys with an item index, bytes 4-5 hold the item, which is used as the
                    // channel number, and the value sits at byte 6.
                    int iChnIndex = DataConvert.BytesToInt(srcData, 4, 2);
                    string tem = iKey;

                    iKey += iChnIndex < 10 ? "0" + iChnIndex.ToString() : iChnIndex.ToString();
                    if (IndexDspParamDic.ContainsKey(iKey))
                    {
                        // These fields of the input and output source modules are never mirrored.
                        if ((DspParamDic["INPUTSOURCE"][0].DspIndex == iDspIndex
                            && (IndexDspParamDic[iKey].FieldInfo.FieldIndex == 11 || (IndexDspParamDic[iKey].FieldInfo.FieldIndex == 8)))
                            || (DspParamDic["OUTPUTSOURCE"][0].DspIndex == iDspIndex
                           && (IndexDspParamDic[iKey].FieldInfo.FieldIndex == 7 || (IndexDspParamDic[iKey].FieldInfo.FieldIndex == 3))))
                        {
                            return;
                        }

                        // Output source items use the output link table. Every other item falls to
                        // the input branch below and uses the input link table.
                        if (IndexDspParamDic[iKey].Param.InputType == "输出源")
                        {
                            OutputSource outPut = (OutputSource)DspParamDic["OUTPUTSOURCE"][0];
                            int uWorld = Int16.MaxValue;
                            uWorld = BitConverter.ToInt16(srcData, 6);
                            if (iChnIndex % 2 == 0)
                            {
                                int irem = iChnIndex + 1;
                                if (outPut.ChanOutputList[irem].Link)
                                {
                                    iKey = tem + (irem < 10 ? "0" + irem.ToString() : irem.ToString());


                                    if (IndexDspParamDic.ContainsKey(iKey))
                                    {
                                        switch (IndexDspParamDic[iKey].FieldInfo.FieldName)
                                        {
                                            // A Level is copied only when the changed channel is
                                            // not in a group (GroupIndex -1). Otherwise the method
                                            // returns without mirroring.
                                            case "Level":
                                                if (outPut.ChanOutputList[iChnIndex].GroupIndex == -1)
                                                {
                                                    IsChangeBySelf = false;
                                                    IndexDspParamDic[iKey].Value.Value = uWorld;
                                                    IsChangeBySelf = true;
                                                }
                                                else { return; }
                                                break;
                                            default:
                                                IsChangeBySelf = false;
                                                IndexDspParamDic[iKey].Value.Value = uWorld;
                                                IsChangeBySelf = true;
                                                break;
                                        }

                                    }
                                }
                            }
                            else
                            {
                                int rem = iChnIndex - 1;
                                if (outPut.ChanOutputList[iChnIndex].Link)
                                {

                                    iKey = tem + (rem < 10 ? "0" + rem.ToString() : rem.ToString());

                                    if (IndexDspParamDic.ContainsKey(iKey))
                                    {
                                        switch (IndexDspParamDic[iKey].FieldInfo.FieldName)
                                        {
                                            case "Level":
                                                if (outPut.ChanOutputList[iChnIndex].GroupIndex == -1)
                                                {
                                                    IsChangeBySelf = false;
                                                    IndexDspParamDic[iKey].Value.Value = uWorld;
                                                    IsChangeBySelf = true;
                                                }
                                                else { return; }
                                                break;
                                            default:
                                                IsChangeBySelf = false;
                                                IndexDspParamDic[iKey].Value.Value = uWorld;
                                                IsChangeBySelf = true;
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            InputSource inPut = (InputSource)DspParamDic["INPUTSOURCE"][0];

                            int uWorld = Int16.MaxValue;
                            uWorld = BitConverter.ToInt16(srcData, 6);

                            // For field 5 of a multi-channel module, the partner is the
                            // neighbouring module instance (DspIndex plus or minus one). The item
                            // index from bytes 4-5 stays unchanged.
                            if (iFiledIndex == 5 && IndexDspParamDic[iKey].Param.ChnnIndex != -1)
                            {
                                int irem = 0;
                                int idx = 0;
                                int dexIndex = IndexDspParamDic[iKey].Param.ChnnIndex;
                                if (dexIndex % 2 == 0)
                                {
                                    irem = dexIndex + 1;
                                    idx = iDspIndex + 1;
                                }
                                else
                                {
                                    irem = dexIndex;
                                    idx = iDspIndex - 1;
                                }
                                if (inPut.ChanInputList[irem].Link)
                                {
                                    int iGIndex = DataConvert.BytesToInt(srcData, 4, 2);
                                    iKey = idx.ToString() + (iFiledIndex < 10 ? "0" + iFiledIndex.ToString() : iFiledIndex.ToString());
                                    iKey += iGIndex < 10 ? "0" + iGIndex.ToString() : iGIndex.ToString();

                                    if (IndexDspParamDic.TryGetValue(iKey, out var cDic))
                                    {
                                        IsChangeBySelf = false;
                                        cDic.Value.Value = uWorld;
                                        IsChangeBySelf = true;
                                    }
                                }
                            }
                            else
                            {
                                // Here the module stays the same and the item index is shifted to
                                // the partner channel.
                                if (iChnIndex % 2 == 0)
                                {
                                    int irem = iChnIndex + 1;
                                    if (inPut.ChanInputList[irem].Link)
                                    {
                                        iKey = tem + (irem < 10 ? "0" + irem.ToString() : irem.ToString());
                                        if (IndexDspParamDic.ContainsKey(iKey))
                                        {
                                            switch (IndexDspParamDic[iKey].FieldInfo.FieldName)
                                            {
                                                case "Level":
                                                    if (inPut.ChanInputList[iChnIndex].GroupIndex == -1)
                                                    {
                                                        IsChangeBySelf = false;
                                                        IndexDspParamDic[iKey].Value.Value = uWorld;
                                                        IsChangeBySelf = true;
                                                    }
                                                    else { return; }
                                                    break;
                                                default:
                                                    IsChangeBySelf = false;
                                                    IndexDspParamDic[iKey].Value.Value = uWorld;
                                                    IsChangeBySelf = true;
                                                    break;
                                            }
                                        }
                                    }

                                }
                                else
                                {
                                    int irem = iChnIndex - 1;
                                    if (inPut.ChanInputList[iChnIndex].Link)
                                    {
                                        iKey = tem + (irem < 10 ? "0" + irem.ToString() : irem.ToString());

                                        if (IndexDspParamDic.ContainsKey(iKey))
                                        {
                                            switch (IndexDspParamDic[iKey].FieldInfo.FieldName)
                                            {
                                                case "Level":
                                                    if (inPut.ChanInputList[iChnIndex].GroupIndex == -1)
                                                    {
                                                        IsChangeBySelf = false;
                                                        IndexDspParamDic[iKey].Value.Value = uWorld;
                                                        IsChangeBySelf = true;
                                                    }
                                                    else
                                                    {
                                                        return;
                                                    }
                                                    break;
                                                default:
                                                    IsChangeBySelf = false;
                                                    IndexDspParamDic[iKey].Value.Value = uWorld;
                                                    IsChangeBySelf = true;
                                                    break;
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// 根据字段类型生成命令索引
        /// </summary>
        /// <param name="ctlInfo"></param>
        /// <param name="_value"></param>
        /// <returns></returns>
        private int[] GetIndexs(NotifyValueInfo ctlInfo, object _value)
        {
            // Builds the command index list. Simple fields give just the value, and Collection
            // fields give their item indexes followed by the value, e.g. ItemIndexs {2} with value
            // 7 gives {2, 7}.
            int[] indexs = null;

            int[] newindexs = null;

            // Fields must be Simple or Collection; any other type leaves indexs null.
            if (ctlInfo.FieldInfo.Type == CompileFiledType.Simple)
            {
                indexs = new int[1];
            }
            else if (ctlInfo.FieldInfo.Type == CompileFiledType.Collection)
            {
                // A string value is expanded into the array StrTo4IntArray returns, which is
                // placed after the item indexes.
                if (_value is String)
                {
                    newindexs = _value.ToString().StrTo4IntArray();
                    indexs = new int[ctlInfo.FieldInfo.ItemIndexs.Length + newindexs.Length];
                }
                else
                {
                    indexs = new int[ctlInfo.FieldInfo.ItemIndexs.Length + 1];
                }
                for (int i = 0; i < ctlInfo.FieldInfo.ItemIndexs.Length; i++)
                {
                    indexs[i] = ctlInfo.FieldInfo.ItemIndexs[i];
                }
            }

            if (_value is string && newindexs != null)
            {
                Array.ConstrainedCopy(newindexs, 0, indexs, indexs.Length - newindexs.Length, newindexs.Length);
            }
            else
            {
                // Convert.ToInt32 rounds fractions to the nearest integer with halves going to
                // even, so 2.5 sends 2 and 3.5 sends 4. A boolean gives 1 or 0.
                indexs[indexs.Length - 1] = Convert.ToInt32(_value);
            }
            return indexs;
        }

        /// <summary>
        /// 主动上报最顶层的设备信息
        /// </summary>
        /// <param name="tagParams"></param>
        public void AnalysisTop(IPAddress ip, tag_setup tagParams)
        {
            // Both flags are cleared while the report is applied, so filling the parameters does
            // not send commands back to the device. Exceptions are swallowed.
            try
            {
                IsSendToDevice = false;
                IsChangeBySelf = false;

                if (ip == null)
                {
                    quadaNix.Config.DSPParamConfigCollection.DicDSPParamConfig[ip].LOCALOUTPUTNUM = quadaNix.Config.DSPParamConfigCollection.DicDSPParamConfig[ip].INITLOCALOUTPUTNUM;
                    quadaNix.Config.DSPParamConfigCollection.DicDSPParamConfig[ip].LOCALINPUTNUM = quadaNix.Config.DSPParamConfigCollection.DicDSPParamConfig[ip].INITLOCALINPUTNUM;
                    quadaNix.Config.DSPParamConfigCollection.DicDSPParamConfig[ip].DANTEINPUTNUM = quadaNix.Config.DSPParamConfigCollection.DicDSPParamConfig[ip].INITDANTEINPUTNUM;
                    quadaNix.Config.DSPParamConfigCollection.DicDSPParamConfig[ip].DANTEOUTPUTNUM = quadaNix.Config.DSPParamConfigCollection.DicDSPParamConfig[ip].INITDANTEOUTPUTNUM;
                }

                AnalysisVertex(tagParams);
            }
            catch (Exception)
            {
            }
            finally
            {
                // IsChangeBySelf is always re-enabled. Sending resumes only if the device is
                // online and the report came from DevIP.
                IsChangeBySelf = true;
                if (DevManager.OnlinedDevices.ContainsKey(DevIP) && DevManager.OnlinedDevices[DevIP] != null && DevIP.Equals(ip))
                {
                    IsSendToDevice = true;
                }
            }
        }



        /// <summary>
        /// 发送checkMixer数据到设备
        /// </summary>
        public void SendCheckMixerToDevice()
        {
            try
            {
                // The cast requires MAINMIXER's FillAudioStruct to return a tag_sMixer. Exceptions
                // are swallowed, so a failure on the timer thread is not reported.
                tag_sMixer _mixer = (tag_sMixer)DspParamDic["MAINMIXER"][0].FillAudioStruct();
                quadaNix.Protocol.CmdManager.SetCheckMixerData(DevIP,_mixer);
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
        /// 解析顶点
        /// </summary>
        /// <param name="tagParams"></param>
        public void AnalysisVertex(tag_setup tagParams)
        {
            // A device that is not online keeps pro_none and takes the default discounts.
            Enum_ProductType tmpEpt = Enum_ProductType.pro_none;
            if (DevManager.OnlinedDevices.ContainsKey(DevIP))
            {
                tmpEpt = DevManager.OnlinedDevices[DevIP].DeviceType;
            }
            int localInputDiscount = 0;
            int localOutputDiscount = 0;
            switch (tmpEpt)
            {
                case Enum_ProductType.pro_uma44d: //数字会议44 UI
                    localInputDiscount = 6;
                    localOutputDiscount = 2;
                    break;
                case Enum_ProductType.pro_uma:
                case Enum_ProductType.pro_uma32d:
                case Enum_ProductType.pro_ben:
                    localInputDiscount = 4;
                    localOutputDiscount = 1;
                    break;
                case Enum_ProductType.pro_uma64d:
                    localInputDiscount = 0;
                    localOutputDiscount = 0;
                    break;
                default:
                    localInputDiscount = 4;
                    localOutputDiscount = 2;
                    break;
            }

            // The discounts are applied before the main mixer is filled from the report.
            quadaNix.Config.DSPParamConfigCollection.DicDSPParamConfig[DevIP].SetMixerDiscount(localInputDiscount, localOutputDiscount);

            //主混音
            DspParamDic["MAINMIXER"][0].FillParams(tagParams.mainmixer);
        }
        public void AnalysisVideoMixer(quadaNix.Protocol.DataStructs.tag_videoXixer tag_Mixer)
        {
            DspParamDic["VIDEOMIXER"][0].FillParams(tag_Mixer);
        }
        public ParamManager()
        {
            TotalLevelData = new byte[10080];
            ListInputPageDta = new List<PageData>();
            ListOutputPageData = new List<PageData>();
            ListAutoMixerPageData = new List<PageData>();
            ListMainMixerPageData = new List<PageData>();

            // Sending and local-change handling start enabled. IsGroupValueChanged starts as a
            // boolean false, which the cast in GetCommandDataByNotifyValue requires.
            IsShowCmd = true;
            IsSendToDevice = true;
            IsChangeBySelf = true;
            IsGroupValueChanged = false;
        }
        /// <summary>
        /// 是否给设备发送命令
        /// </summary>
        public bool IsSendToDevice;
        /// <summary>
        /// True while a value change comes from this side and should be sent. It is cleared while
        /// device-reported or mirrored values are applied.
        /// </summary>
        public bool IsChangeBySelf;

        /// <summary>
        /// 是否有 Group值变化时
        /// </summary>
        public object IsGroupValueChanged;

        public Dictionary<DSPType, Type> TypeDic;

    }
}
