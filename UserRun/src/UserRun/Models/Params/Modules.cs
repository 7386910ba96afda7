namespace UserRun.Models.Params
{
    // The module types the module list (quadaNix.Config.DSPConfig.DspType) names; ParamManager
    // makes each module as UserRun.Models.Params.<DspType> and calls its InitData.

    /// <summary>
    /// 信号源: the input channels.
    /// </summary>
    public class INPUTSOURCE : InputSource
    {
    }

    /// <summary>
    /// 输出通道: the output channels.
    /// </summary>
    public class OUTPUTSOURCE : OutputSource
    {
    }

    /// <summary>
    /// 主混通道: the main mixer.
    /// </summary>
    public class MAINMIXER : MainMixer
    {
    }

    /// <summary>
    /// The system settings.
    /// </summary>
    public class SYSTEMSETTING : SystemSetting
    {
    }

    /// <summary>
    /// 视频矩阵: the video matrix.
    /// </summary>
    public class VIDEOMIXER : VideoMixer
    {
    }

    /// <summary>
    /// 通道路由: a router, on/off crosspoints addressed as the video matrix's.
    /// </summary>
    public class ROUTER : VideoMixer
    {
    }
}
