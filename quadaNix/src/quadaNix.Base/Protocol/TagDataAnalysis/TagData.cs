using System;
using quadaNix.Protocol.DataStructs;

namespace quadaNix.Protocol.TagDataAnalysis
{
    /// <summary>
    /// 报文解析: the struct a device report carries.
    /// </summary>
    public static class TagData
    {
        /// <summary>
        /// The status in an MSG_ALLINFO report and its version text, or null when the version is
        /// unknown or the length does not fit it.
        /// </summary>
        public static object Status(byte[] data, out string version)
        {
            version = null;
            if (data.Length < 1 || data[0] < 1 || data[0] > 2)
            {
                return null;
            }
            byte[] body = new byte[data.Length - 1];
            Array.Copy(data, 1, body, 0, body.Length);
            version = data[0] == 1 ? sInfo_status_v1.Version : sInfo_status.Version;
            return DataPack.ToStruct(body, data[0] == 1 ? typeof(sInfo_status_v1) : typeof(sInfo_status));
        }

        /// <summary>
        /// The struct type a report of this message type carries, or null for reports that
        /// carry plain bytes.
        /// </summary>
        public static Type StructType(MsgType type)
        {
            switch (type)
            {
                case MsgType.MSG_SETUP:
                    return typeof(tag_setup);
                case MsgType.MSG_HOSTMIC:
                    return typeof(tag_hostMicInfo);
                case MsgType.MSG_VIDEOMIXER:
                    return typeof(tag_videoXixer);
                case MsgType.MSG_MIXER_INFO:
                    return typeof(tag_sMixer);
                case MsgType.MSG_DEVINFO:
                    return typeof(devInfo);
                case MsgType.MSG_MOBILE_DEVINFO:
                    return typeof(mobile_devInfo);
                default:
                    return null;
            }
        }
    }
}
