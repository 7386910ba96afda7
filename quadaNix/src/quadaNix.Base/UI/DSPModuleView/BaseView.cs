using System;
using System.Windows.Controls;
using System.Windows.Data;

namespace quadaNix.UI.DSPModuleView
{
    /// <summary>
    /// 组件设置界面基类: the settings view of a DSP module, shown in its settings window.
    /// </summary>
    public class BaseView : UserControl, IDisposable
    {
        /// <summary>
        /// Lets go of the module's data when the window closes.
        /// </summary>
        public void Dispose()
        {
            BindingOperations.ClearAllBindings(this);
            DataContext = null;
        }
    }

    /// <summary>
    /// A settings view paging a routing matrix.
    /// </summary>
    public interface IRouterView
    {
        /// <summary>
        /// Inputs shown per page.
        /// </summary>
        int InPageSize { get; }

        /// <summary>
        /// Outputs shown per page.
        /// </summary>
        int OutPageSize { get; }
    }
}
