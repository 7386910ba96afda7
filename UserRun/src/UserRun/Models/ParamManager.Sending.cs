/*
 * Sends parameter changes to the device and keeps linked channel pairs in step. A one-second timer
 * calls SendCheckMixerToDevice. Subscribed values flow from INotifyValue_PropertyChanged into
 * SendNotifyValueToDevice. AVTemp reads a command's bytes and copies the value onto the partner
 * channel when the pair is linked. GetIndexs turns a field and its value into the integer list of
 * a command. IsChangeBySelf is shared state: it is cleared around every partner write and set back
 * afterwards, so mirrored writes are not sent again and do not bounce back.
 */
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
    public partial class ParamManager
    {
        /// <summary>
        /// The timer is created with the instance. initSendMixersTimer only sets its interval and
        /// handler, so nothing here starts it.
        /// </summary>
        System.Timers.Timer _timerSendCheckMixer = new System.Timers.Timer();


        /// <summary>
        /// 初始化定时器
        /// </summary>
        private void initSendMixersTimer()
        {
            // One second between sends. No SynchronizingObject is set, so Elapsed runs on a
            // thread-pool thread rather than the UI thread.
            _timerSendCheckMixer.Interval = 1000;
            // Removing the handler before adding it keeps exactly one subscription if
            // initSendMixersTimer runs more than once. Without the removal, each call would add
            // another handler and every tick would send once per call.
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
            // System.Timers.Timer raises Elapsed again when the interval passes even if the
            // previous call has not returned, so a send slower than one second can overlap the
            // next one.
            SendCheckMixerToDevice();
        }

        /// <summary>
        /// This runs for every subscribed value change, including changes made while loading device
        /// reports. SendNotifyValueToDevice filters those out through IsChangeBySelf.
        /// </summary>
        void INotifyValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Senders that are not INotifyValue, or values never registered in NotifyValueDic, are
            // ignored.
            INotifyValue val = sender as INotifyValue;
            if (val != null)
            {
                if (NotifyValueDic.ContainsKey(val))
                {
                    NotifyValueInfo info = NotifyValueDic[val];
                    // A field flagged NotSendToDevice still changes locally but produces no
                    // command.
                    if (!info.FieldInfo.NotSendToDevice)
                    {
                        SendNotifyValueToDevice(val);
                    }
                }
            }
        }

        /// <summary>
        /// Copies a changed value to the other channel of a linked pair. Channels pair as 0-1, 2-3
        /// and so on, and the Link flag is always read from the odd channel of the pair.
        /// </summary>
        private void AVTemp(byte[] srcData)
        {
            // A null array ends the method without any change. An array too short for the reads
            // below makes them throw.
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

                // iFiledIndex is reused for every partner key below, because mirroring only
                // changes the module or the item, never the field.
                int iFiledIndex = DataConvert.BytesToInt(srcData, 2, 2);


                // Rebuilds a lookup key from the command bytes. Bytes 0-1 hold the module's
                // DspIndex and bytes 2-3 the field index, padded to two digits as in InitParam.
                // Keys built there for Simple fields have this shape, and their value sits at byte
                // 4.
                String iKey = iDspIndex.ToString() + (iFiledIndex < 10 ? "0" + iFiledIndex.ToString() : iFiledIndex.ToString());
                // A hit on this four-part key means a per-channel module field, and the branch is
                // picked by its InputType or InputTypeEn label. For example, DspIndex 12 and field
                // 5 give "12" + "05" = "1205". A miss falls to the item-index branch at the end.
                if (IndexDspParamDic.ContainsKey(iKey))
                {
                    #region "输出源"

                    // The labels are tested in order. A field whose labels match none of the four
                    // branches is never mirrored.
                    if (IndexDspParamDic[iKey].Param.InputType == "输出源")
                    {
                        // The cast needs the first OUTPUTSOURCE entry to be an OutputSource. Only
                        // its ChanOutputList Link flags are used here.
                        OutputSource outPut = (OutputSource)DspParamDic["OUTPUTSOURCE"][0];
                        // The Int16.MaxValue start is overwritten at once. The value is read as a
                        // signed 16-bit integer at byte 4.
                        int uWorld = Int16.MaxValue;
                        uWorld = BitConverter.ToInt16(srcData, 4);
                        // Example: ChnnIndex 2 is even, so Link is read from ChanOutputList[3] and
                        // the partner is DspIndex + 1. ChnnIndex 3 is odd, so Link is read from
                        // its own entry [3] and the partner is DspIndex - 1.
                        int irem = IndexDspParamDic[iKey].Param.ChnnIndex;
                        // An even channel's partner is the next channel and an odd channel's
                        // partner is the previous one. The partner is reached through DspIndex
                        // plus or minus one, matching how InitParam numbers multi-channel
                        // instances.
                        if (irem % 2 == 0)
                        {
                            // ChanOutputList must hold an entry at irem + 1. An even channel at
                            // the end of the list would make this index out of range.
                            if (outPut.ChanOutputList[irem + 1].Link)
                            {
                                // Example: a change at key "1205" on an even channel targets the
                                // partner key "1305".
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
                            // For an odd channel, its own entry carries the pair's Link flag.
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
                        // Same pairing as the "输出源" branch above, but the Link flags come from the
                        // first INPUTSOURCE entry.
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
                        // Intercomm input items use the input link table, but their partner
                        // modules are not numbered next to each other, so they are located by
                        // search.
                        InputSource pSource = (InputSource)DspParamDic["INPUTSOURCE"][0];

                        if (pSource != null)
                        {
                            int uWorld = Int16.MaxValue;
                            uWorld = BitConverter.ToInt16(srcData, 4);
                            int irem = IndexDspParamDic[iKey].Param.ChnnIndex;
                            if (irem % 2 == 0)
                            {
                                // iDx is the partner channel number, and the pair's Link flag is
                                // read from it.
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
                                        // The key is rebuilt from the found entry's DspIndex plus
                                        // the changed field index, because the first match may be
                                        // a different field of the partner module.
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
                                    // iKey still holds the changed field's key while the search
                                    // runs, and it is replaced only after the match is found.
                                    // FirstOrDefault takes the first match in dictionary
                                    // enumeration order.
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
                        // Intercomm output items follow the same search as Intercomm input, but
                        // read Link flags from the output source table.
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
                                // For an odd channel, the flag comes from its own entry, and the
                                // search looks for channel irem - 1.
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
                    // tem keeps the key without the item index, so a partner key can be made by
                    // appending a different item.
                    string tem = iKey;

                    // Example: "1205" with item 3 becomes "120503". The item index is padded like
                    // the field index.
                    iKey += iChnIndex < 10 ? "0" + iChnIndex.ToString() : iChnIndex.ToString();
                    // If no field is registered under the six-part key, nothing is mirrored.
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
                            // BitConverter reads the two bytes in the platform's byte order, and
                            // the signed result is written to the partner unchanged.
                            uWorld = BitConverter.ToInt16(srcData, 6);
                            // Example: item 4 is even, so the partner is item 5, Link is read from
                            // ChanOutputList[5], and the key becomes tem + "05".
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
                                                // GroupIndex is read from the changed channel, not
                                                // from the partner.
                                                if (outPut.ChanOutputList[iChnIndex].GroupIndex == -1)
                                                {
                                                    IsChangeBySelf = false;
                                                    IndexDspParamDic[iKey].Value.Value = uWorld;
                                                    IsChangeBySelf = true;
                                                }
                                                else { return; }
                                                break;
                                            // Fields other than Level are copied whatever the
                                            // group state.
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
                                // An odd item reads Link from its own entry and targets item
                                // iChnIndex - 1 in the same module.
                                if (outPut.ChanOutputList[iChnIndex].Link)
                                {

                                    iKey = tem + (rem < 10 ? "0" + rem.ToString() : rem.ToString());

                                    if (IndexDspParamDic.ContainsKey(iKey))
                                    {
                                        switch (IndexDspParamDic[iKey].FieldInfo.FieldName)
                                        {
                                            case "Level":
                                                // As in the even case, the group test uses the
                                                // changed channel's entry.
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
                            // Every item not labelled "输出源", including intercomm items, is
                            // mirrored through the input link table.
                            InputSource inPut = (InputSource)DspParamDic["INPUTSOURCE"][0];

                            int uWorld = Int16.MaxValue;
                            uWorld = BitConverter.ToInt16(srcData, 6);

                            // For field 5 of a multi-channel module, the partner is the
                            // neighbouring module instance (DspIndex plus or minus one). The item
                            // index from bytes 4-5 stays unchanged.
                            if (iFiledIndex == 5 && IndexDspParamDic[iKey].Param.ChnnIndex != -1)
                            {
                                // Example: ChnnIndex 2 on DspIndex 20 gives Link entry 3 and
                                // partner module 21. ChnnIndex 3 gives Link entry 3 and partner
                                // module 19.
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
                                    // iGIndex is read from the same bytes 4-5 as iChnIndex, so it
                                    // holds the same item.
                                    int iGIndex = DataConvert.BytesToInt(srcData, 4, 2);
                                    iKey = idx.ToString() + (iFiledIndex < 10 ? "0" + iFiledIndex.ToString() : iFiledIndex.ToString());
                                    // Example: module 21, field 5, item 7 give "21" + "05" + "07"
                                    // = "210507".
                                    iKey += iGIndex < 10 ? "0" + iGIndex.ToString() : iGIndex.ToString();

                                    // A missing partner key leaves the partner untouched.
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
                                    // Example: item 6 reads Link from ChanInputList[7] and targets
                                    // tem + "07".
                                    int irem = iChnIndex + 1;
                                    if (inPut.ChanInputList[irem].Link)
                                    {
                                        iKey = tem + (irem < 10 ? "0" + irem.ToString() : irem.ToString());
                                        if (IndexDspParamDic.ContainsKey(iKey))
                                        {
                                            switch (IndexDspParamDic[iKey].FieldInfo.FieldName)
                                            {
                                                case "Level":
                                                    // Only an ungrouped changed channel (GroupIndex -1)
                                                    // copies its Level. A grouped one returns without
                                                    // mirroring.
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
                                    // The odd item's own entry holds the pair's Link flag.
                                    if (inPut.ChanInputList[iChnIndex].Link)
                                    {
                                        iKey = tem + (irem < 10 ? "0" + irem.ToString() : irem.ToString());

                                        if (IndexDspParamDic.ContainsKey(iKey))
                                        {
                                            switch (IndexDspParamDic[iKey].FieldInfo.FieldName)
                                            {
                                                case "Level":
                                                    // The group test again reads the changed channel,
                                                    // not the partner at irem.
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

            // newindexs is set only when a Collection field gets a string value. It then replaces
            // the single value slot.
            int[] newindexs = null;

            // Fields must be Simple or Collection; any other type leaves indexs null.
            if (ctlInfo.FieldInfo.Type == CompileFiledType.Simple)
            {
                // A Simple field's only slot is filled with the value further down.
                indexs = new int[1];
            }
            else if (ctlInfo.FieldInfo.Type == CompileFiledType.Collection)
            {
                // A string value is expanded into the array StrTo4IntArray returns, which is
                // placed after the item indexes.
                if (_value is String)
                {
                    // The array's length sets how many trailing slots the value takes.
                    newindexs = _value.ToString().StrTo4IntArray();
                    // Example: two item indexes and a four-element array give eight slots, with
                    // items in 0-1 and the array in 2-7.
                    indexs = new int[ctlInfo.FieldInfo.ItemIndexs.Length + newindexs.Length];
                }
                else
                {
                    indexs = new int[ctlInfo.FieldInfo.ItemIndexs.Length + 1];
                }
                // Item indexes always fill the leading slots in their stored order.
                for (int i = 0; i < ctlInfo.FieldInfo.ItemIndexs.Length; i++)
                {
                    indexs[i] = ctlInfo.FieldInfo.ItemIndexs[i];
                }
            }

            if (_value is string && newindexs != null)
            {
                // ConstrainedCopy either copies everything or leaves indexs untouched. The copy
                // lands right after the item indexes, at offset ItemIndexs.Length.
                Array.ConstrainedCopy(newindexs, 0, indexs, indexs.Length - newindexs.Length, newindexs.Length);
            }
            else
            {
                // Convert.ToInt32 rounds fractions to the nearest integer with halves going to
                // even, so 2.5 sends 2 and 3.5 sends 4. A boolean gives 1 or 0.
                indexs[indexs.Length - 1] = Convert.ToInt32(_value);
            }
            // A string on a Simple field goes through Convert.ToInt32, which parses it and throws
            // on text that is not a number.
            return indexs;
        }

        public ParamManager()
        {
            // The level buffer has a fixed size, allocated once per instance.
            TotalLevelData = new byte[10080];
            // The four page lists start empty rather than null, so callers can add to them
            // straight away.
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
    }
}
