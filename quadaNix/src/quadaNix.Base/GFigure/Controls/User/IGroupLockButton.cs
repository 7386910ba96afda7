using System.Windows;

namespace quadaNix.GFigure.Controls.User
{
    /// <summary>
    /// 分组锁定按钮: a check button of an exclusive group; checking one unchecks the others with
    /// the same GroupName on the page.
    /// </summary>
    public interface IGroupLockButton
    {
        string GroupName { get; set; }

        bool IsChecked { get; set; }

        void RaiseEvent(RoutedEventArgs e);
    }
}
