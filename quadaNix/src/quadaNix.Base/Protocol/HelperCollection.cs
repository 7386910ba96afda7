using System.Collections.Generic;
using System.Net;

namespace quadaNix.Protocol
{
    /// <summary>
    /// 消息管理表: one MsgManager per device address; messages from that address go to it.
    /// </summary>
    public static class HelperCollection
    {
        public static Dictionary<IPAddress, MsgManager> DicMsgManager = new Dictionary<IPAddress, MsgManager>();
    }
}
