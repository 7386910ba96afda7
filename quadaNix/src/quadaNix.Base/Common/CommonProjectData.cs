using System;

namespace quadaNix.Common
{
    /// <summary>
    /// 工程公共数据: whether the project is being edited or runs on the devices.
    /// </summary>
    public static class CommonProjectData
    {
        private static ProjectState mProjectState = ProjectState.EDITTING;

        /// <summary>
        /// Raised after the state changes; the sender is the new ProjectState.
        /// </summary>
        public static event EventHandler ProjectStateChanged;

        /// <summary>
        /// The current state; setting another value raises ProjectStateChanged.
        /// </summary>
        public static ProjectState MProjectState
        {
            get { return mProjectState; }
            set
            {
                if (mProjectState != value)
                {
                    mProjectState = value;
                    ProjectStateChanged?.Invoke(value, EventArgs.Empty);
                }
            }
        }
    }
}
