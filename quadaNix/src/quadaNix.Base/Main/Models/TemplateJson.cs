using System.Collections.ObjectModel;

namespace quadaNix.Main.Models
{
    /// <summary>
    /// 模板文件 (ConfigBase.TemplateConfigFileName): the screen templates.
    /// </summary>
    public class TemplateJson
    {
        public ObservableCollection<DesignerTemplate> ListTemplate { get; set; } = new ObservableCollection<DesignerTemplate>();
    }
}
