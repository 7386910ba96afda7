/*
 * Base class for parameter models that convert between observable values and a device struct;
 * subclasses supply the struct conversion and the reset. StructType reports the struct type named
 * by a RelaType attribute. InitCompileDic walks public fields and properties marked Compile, sorts
 * each value with GetSyncType, and flattens everything into NotifyValueInfo entries. Each entry
 * carries its struct field index and a path of item indexes, and the walk recurses into nested
 * NotifyData objects and lists. BytesData holds a raw byte image, which UpdateByteDataFromDevice
 * overwrites in part and GetDiff compares with an older copy.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using SimpleMvvmToolkit;
using System.Reflection;
using System.Linq;
using quadaNix.Protocol.ProtocolStructs;
using quadaNix.Common;
using quadaNix.Protocol;
using quadaNix.Protocol.DataStructs;
using System.ComponentModel;
using System.Net;



namespace UserRun.Models
{
    [Serializable()]
    public abstract class NotifyData : IDisposable
    {
        public abstract object FillAudioStruct();

        public abstract void FillParams(object Aud_struct);

        public abstract void ResetParam();

        [Browsable(false)]
        public string Path { get; set; }

        /// <summary>
        /// Takes the first RelaType attribute, including inherited ones, or null when there is
        /// none; for Mixer this is typeof(chanels).
        /// </summary>
        [Browsable(false)]
        public Type StructType
        {
            get
            {
                RelaTypeAttribute[] attrs = (RelaTypeAttribute[])GetType().GetCustomAttributes(typeof(RelaTypeAttribute), true);

                if (attrs.Length > 0)
                {
                    return attrs[0].RelativeStruct;
                }
                return null;
            }
        }

        public NotifyData()
        {
        }

        /// <summary>
        /// Sorts a value for syncing. An INotifyValue holding a string or value type, or nothing yet
        /// (an unset string), is SimpleObj, and NotifyData is ComplexObj. A list is judged by its first element only; null and empty
        /// lists give None.
        /// </summary>
        public static SyncType GetSyncType(object obj)
        {
            // An INotifyValue holding a reference type other than string is not SimpleObj and goes
            // on to the checks below.
            if (obj is INotifyValue)
            {
                if ((obj as INotifyValue).Value == null || (obj as INotifyValue).Value is string ||
                    (obj as INotifyValue).Value.GetType().IsValueType)
                {
                    return SyncType.SimpleObj;
                }                    
            }
            if (obj is NotifyData)
            {
                return SyncType.ComplexObj;
            }
            // Arrays implement IList, so a two-dimensional grid such as MixMatrix counts here,
            // with Count equal to its total number of elements. If the first element sorts as
            // None, the list gives None.
            if (obj is IList)
            {
                if ((obj as IList).Count > 0)
                {
                    IEnumerator enumer = (obj as IList).GetEnumerator();
                    enumer.MoveNext();
                    object item = enumer.Current;
                    switch (GetSyncType(item))
                    {
                        case SyncType.SimpleObj:
                            {
                                return SyncType.SimpleCollection;
                            }
                            
                        case SyncType.ComplexObj:
                        case SyncType.ComplexCollection:
                        case SyncType.SimpleCollection:
                            {
                                return SyncType.ComplexCollection;
                            }
                           
                    }                    
                }
            }
            return SyncType.None;
        }

        /// <summary>
        /// Returns the first Compile attribute, inherited ones included, or null when the member is
        /// null or has none.
        /// </summary>
        private CompileAttribute GetCompileAttribute(MemberInfo attri)
        {
            if (attri == null)
            {
                return null;
            }

            object[] attrs = attri.GetCustomAttributes(typeof(CompileAttribute), true);
            if (attrs.Length > 0)
            {
                return attrs[0] as CompileAttribute;
            }
            return null;
        }
        
        /// <summary>
        /// Public fields are added before public properties, and members without Compile are
        /// skipped. itemIndexList is copied before each append, so the caller's list is never
        /// changed.
        /// </summary>
        protected List<NotifyValueInfo> InitCompileDic(List<int> itemIndexList,CompileFiledType parentType)
        {

            List<NotifyValueInfo> result = new List<NotifyValueInfo>();
            FieldInfo[] fieldInfo = GetType().GetFields();
            PropertyInfo[] propertyInfo = GetType().GetProperties();
            List<MemberInfo> members = new List<MemberInfo>();
            members.AddRange(fieldInfo.Cast<MemberInfo>().ToArray());
            members.AddRange(propertyInfo.Cast<MemberInfo>().ToArray());
            foreach (MemberInfo info in members)
            {
                CompileAttribute attri = GetCompileAttribute(info);
                if (attri == null)
                {
                    continue;
                }
                object obj = null;
                if (info is FieldInfo)
                {
                    obj = (info as FieldInfo).GetValue(this);
                }
                else
                {
                    obj = (info as PropertyInfo).GetValue(this, null);
                }
               
                // A null member value matches no case, gives None, and adds no entry.
                SyncType type = GetSyncType(obj);
                int index = 0;
                switch (type)
                {
                    case SyncType.SimpleObj:
                        {
                            NotifyValueInfo info_notifyValue = new NotifyValueInfo(obj as INotifyValue);
                            info_notifyValue.FieldInfo = new StructFieldInfo()
                            {
                                Type = parentType,
                                FieldIndex = attri.StructFieldIndex,
                                FieldName = info.Name,
                                ObjectFileName = attri.ObjectFileName,
                                ObjectFileName_En = attri.ObjectFileName_En,
                                ItemIndexs = itemIndexList.ToArray(),
                                DisplayDecimalOffset = attri.DisplayDecimalOffset,
                                NotSendToDevice = attri.NotSendToDevice,
                            };
                            result.Add(info_notifyValue);//结构体里面所传递的值
                        }
                        break;
                    case SyncType.ComplexObj:
                        // A nested object gets the same index path and parent type, so its values
                        // share the parent's position.
                        result.AddRange((obj as NotifyData).InitCompileDic(itemIndexList,parentType));
                        break;
                    case SyncType.SimpleCollection:
                        {
                            index = 0;//是数组结构，从序列0 开始赋值
                            // A multidimensional array is walked in row-major order and gets one
                            // flat index per element; in an 18 by 17 grid, cell [1,0] gets index
                            // 17.
                            foreach (object item in (obj as IList))
                            {
                                // Only the first element was sorted, and every element is cast to
                                // INotifyValue here.
                                INotifyValue notifyValueData = (INotifyValue)item;
                                NotifyValueInfo notifyValueInfo = new NotifyValueInfo(notifyValueData);
                                List<int> curIndexList = new List<int>(itemIndexList);
                                curIndexList.Add(index);
                                notifyValueInfo.FieldInfo = new StructFieldInfo()
                                {
                                    Type = CompileFiledType.Collection,
                                    FieldIndex = attri.StructFieldIndex,
                                    ObjectFileName_En = attri.ObjectFileName_En,
                                    ObjectFileName = attri.ObjectFileName,
                                    FieldName = info.Name,
                                    ItemIndexs = curIndexList.ToArray(),
                                    DisplayDecimalOffset = attri.DisplayDecimalOffset,
                                    NotSendToDevice = attri.NotSendToDevice,
                                };
                                result.Add(notifyValueInfo);
                                index++;
                            } 
                        }
                       break; 
                    case SyncType.ComplexCollection:
                        {
                             index = 0;
                            foreach (object item in (obj as IList))
                            {
                                List<int> curIndexList = new List<int>(itemIndexList);
                                curIndexList.Add(index);
                                // Each element gets its own copy of the path with its position
                                // appended, and is marked as a Collection.
                                result.AddRange((item as NotifyData).InitCompileDic(curIndexList,CompileFiledType.Collection));
                                index++;
                            }
                        }
                        break;
                }
            }
            return result;
        }

       
        /// <summary>
        /// Copies length bytes from the start of data into BytesData at offset; BytesData must
        /// already be allocated and large enough.
        /// </summary>
        public void UpdateByteDataFromDevice(int offset, byte[] data,int length)
        {
            Array.Copy(data, 0, this.BytesData, offset, length);
        }

        /// <summary>
        /// Finds runs of differing bytes. offset becomes the start of the first run, and diffdata
        /// spans from there to the end of the last run, including equal bytes in between. oldBytes
        /// must be at least as long as data, and when nothing differs both outputs stay as passed
        /// in.
        /// </summary>
        public void GetDiff(byte[] oldBytes,byte[] data,ref int offset,ref byte[] diffdata)
        {
            List<int> list_offset = new List<int>();
            List<int> list_lengths = new List<int>();

            int diff_offset = 0;
            int diff_length = 0;
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] == oldBytes[i])
                {
                    continue;
                }
                else
                {
                    diff_offset = i;
                    // Shares i with the outer loop. After a break on an equal byte, the outer i++
                    // steps past it, which is harmless because that byte matched.
                    for (; i < data.Length; i++)
                    {
                        if (data[i] != oldBytes[i])
                        {
                            diff_length++;
                        }
                        else
                        {
                            list_offset.Add(diff_offset);
                            list_lengths.Add(diff_length);
                            diff_length = 0;
                            break;
                        }
                    }
                    // A run that reaches the end of data ends without a break, so it is recorded
                    // here.
                    if (i == data.Length)
                    {
                        list_offset.Add(diff_offset);
                        list_lengths.Add(diff_length);
                        diff_length = 0;
                    }
                    
                }
            }
            if (list_offset.Count > 0)
            {
                offset = list_offset[0];

                // Example: old {0,0,0,0,0} and new {0,1,0,2,0} give runs (1,1) and (3,1), so the
                // length is 3 - 1 + 1 = 3, offset is 1, and diffdata is {1,0,2}.
                int total_length = list_offset[list_offset.Count - 1] - list_offset[0] + list_lengths[list_lengths.Count-1];
                diffdata = new byte[total_length];
                Array.Copy(data, list_offset[0], diffdata, 0,  total_length);
            }
        }

        /// <summary>
        /// MainMixer uses this as the key into DSPParamConfigCollection.DicDSPParamConfig.
        /// </summary>
        public IPAddress DevIP;

        public byte[] BytesData;

        public void Dispose()
        {
            
        }
    }
}
