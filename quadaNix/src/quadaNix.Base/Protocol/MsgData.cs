using System;

namespace quadaNix.Protocol
{
    /// <summary>
    /// 消息: a message type and its data. On the wire a frame is
    /// [0xA5][kind: 0 command or report, 1 query][type uint16][data length int32][data].
    /// A query asks the device to answer with a message of the same type for what the data
    /// addresses.
    /// </summary>
    public class MsgData
    {
        public const byte SYNC = 0xA5;
        public const int HEADLENGTH = 8;

        public MsgType messageType;
        public byte[] data;

        /// <summary>
        /// True for a query frame.
        /// </summary>
        public bool IsQuery;

        /// <summary>
        /// The message without frame start: [type][data length][data].
        /// </summary>
        public byte[] ToBytes()
        {
            byte[] body = data ?? new byte[0];
            byte[] bytes = new byte[HEADLENGTH - 2 + body.Length];
            BitConverter.GetBytes((ushort)messageType).CopyTo(bytes, 0);
            BitConverter.GetBytes(body.Length).CopyTo(bytes, 2);
            body.CopyTo(bytes, 6);
            return bytes;
        }

        /// <summary>
        /// The command frame as sent to a device.
        /// </summary>
        public byte[] ToCmdBytes()
        {
            return Frame(0);
        }

        /// <summary>
        /// The query frame: asks the device for the value the data addresses (a channel name).
        /// </summary>
        public byte[] ToGetNameCmdBytes()
        {
            return Frame(1);
        }

        /// <summary>
        /// The message in a frame, or null when the bytes are not one whole frame.
        /// </summary>
        public static MsgData FromBytes(byte[] frame)
        {
            if (frame == null || frame.Length < HEADLENGTH || frame[0] != SYNC || frame[1] > 1 || BitConverter.ToInt32(frame, 4) != frame.Length - HEADLENGTH)
            {
                return null;
            }
            byte[] body = new byte[frame.Length - HEADLENGTH];
            Array.Copy(frame, HEADLENGTH, body, 0, body.Length);
            return new MsgData { IsQuery = frame[1] == 1, messageType = (MsgType)BitConverter.ToUInt16(frame, 2), data = body };
        }

        private byte[] Frame(byte kind)
        {
            byte[] message = ToBytes();
            byte[] frame = new byte[message.Length + 2];
            frame[0] = SYNC;
            frame[1] = kind;
            message.CopyTo(frame, 2);
            return frame;
        }
    }
}
