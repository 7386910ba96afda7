using System.Collections.ObjectModel;

namespace quadaNix.GFigure
{
    /// <summary>
    /// 图元集合: the figures of a drawing, in the order they were added.
    /// </summary>
    public class FigureCollection<T> : ObservableCollection<T> where T : IFigure
    {
        /// <summary>
        /// 取消选中: deselects every figure.
        /// </summary>
        public void ClearSelection()
        {
            foreach (T figure in this)
            {
                figure.Selected = false;
            }
        }
    }
}
