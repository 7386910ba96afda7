namespace quadaNix.Protocol
{
    /// <summary>
    /// 消息类型: the message numbers of the device protocol. Requests go from the program to a
    /// device; reports come back (a report may also come unasked, e.g. after a change on the
    /// device). The data each carries is given in brackets; numbers are little-endian.
    /// </summary>
    public enum MsgType : ushort
    {
        /// <summary>Search (broadcast) or info request (unicast) []; answered by MSG_DEVINFO.</summary>
        MSG_SEARCH_DEV = 1,
        /// <summary>Device info [devInfo].</summary>
        MSG_DEVINFO = 2,
        /// <summary>Login []; answered by MSG_LOGIN_RES [].</summary>
        MSG_LOGIN = 3,
        MSG_LOGIN_RES = 4,
        /// <summary>Full status request []; answered by MSG_ALLINFO, MSG_SETUP, MSG_GROUP and MSG_HOSTMIC.</summary>
        MSG_GET_ALLINFO = 5,
        /// <summary>Full status [version byte: 1 = sInfo_status_v1, 2 = sInfo_status][the struct].</summary>
        MSG_ALLINFO = 6,
        /// <summary>Main mixer and groups [tag_setup].</summary>
        MSG_SETUP = 7,
        /// <summary>Channel groups [tag_group or tag_group_bd].</summary>
        MSG_GROUP = 8,
        /// <summary>Conference host and microphones [tag_hostMicInfo].</summary>
        MSG_HOSTMIC = 9,
        /// <summary>Video matrix [tag_videoXixer].</summary>
        MSG_VIDEOMIXER = 10,
        /// <summary>Parameter set [cmd_data bytes]; the device reports the change as MSG_SET_DEVPARAM_RES.</summary>
        MSG_SET_DEVPARAM = 16,
        /// <summary>Parameter changed [cmd_data bytes]; as a query, the value asked for (a name: [dsp][field][channel][UTF-8, NUL]).</summary>
        MSG_SET_DEVPARAM_RES = 17,
        /// <summary>Start level reports []; the device then sends MSG_LEVEL periodically.</summary>
        MSG_START_LEVEL = 18,
        /// <summary>Levels [packet count byte][packet index byte][up to 1008 bytes].</summary>
        MSG_LEVEL = 19,
        /// <summary>Load scene [scene int16]; answered by MSG_SCENE_CHANGED [scene int16].</summary>
        MSG_LOAD_SCENE = 20,
        /// <summary>Save the current state as scene [scene int16][name, UTF-8, may be empty].</summary>
        MSG_SAVE_SCENE = 21,
        MSG_SCENE_CHANGED = 22,
        /// <summary>Main mixer routing [tag_sMixer]; answered by MSG_MIXER_INFO [tag_sMixer].</summary>
        MSG_SET_MIXER = 23,
        MSG_MIXER_INFO = 24,
        /// <summary>Module meter subscription [1 = on, 0 = off][module id, UTF-8].</summary>
        MSG_SUBS_METER = 25,
        /// <summary>Heartbeat []; echoed by the device.</summary>
        MSG_PULS = 26,
        /// <summary>Mobile device search (broadcast) or info request (unicast) []; answered by MSG_MOBILE_DEVINFO.</summary>
        MSG_SEARCH_MOBILE = 32,
        /// <summary>Mobile device info [mobile_devInfo], sent from the device's message port.</summary>
        MSG_MOBILE_DEVINFO = 33,
        /// <summary>Project upload over TCP to the message port [project bytes]; answered by MSG_UPGRADE_RES [1].</summary>
        MSG_UPGRADE = 34,
        MSG_UPGRADE_RES = 35
    }
}
