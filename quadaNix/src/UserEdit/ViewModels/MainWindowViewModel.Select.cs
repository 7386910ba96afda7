namespace UserEdit.ViewModels
{
    public partial class MainWindowViewModel
    {
        /// <summary>
        /// 选择对象: from now on each change of the page tabs numbers the pages (Index) by their
        /// tab position, the order a save writes them in. Called once DocPane is set.
        /// </summary>
        public void SelectObject()
        {
            SubscribeLayoutChanged();
        }
    }
}
