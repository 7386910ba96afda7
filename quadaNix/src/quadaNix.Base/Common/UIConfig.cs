namespace quadaNix.Common
{
    /// <summary>
    /// 界面配置 (UIConfig.json). The editor keeps it in CommonData.MUIConfig; no setting is read
    /// from it yet.
    /// </summary>
    public class UIConfig
    {
    }
}
