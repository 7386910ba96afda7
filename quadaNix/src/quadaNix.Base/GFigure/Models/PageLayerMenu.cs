using System.Collections.ObjectModel;

namespace quadaNix.GFigure.Models
{
    /// <summary>
    /// 图层菜单: one node of the page layer tree.
    /// </summary>
    public class PageLayerMenu
    {
        public string Name { get; set; }

        public ObservableCollection<PageLayerMenu> Menus { get; } = new ObservableCollection<PageLayerMenu>();
    }
}
