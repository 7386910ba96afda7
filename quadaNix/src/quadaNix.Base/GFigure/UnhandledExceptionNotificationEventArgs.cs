using System;

namespace quadaNix.GFigure
{
    /// <summary>
    /// An exception a drawing's editing behaviour raised, handed to the drawing's listeners.
    /// </summary>
    public class UnhandledExceptionNotificationEventArgs : EventArgs
    {
        public UnhandledExceptionNotificationEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }
}
