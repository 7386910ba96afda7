using System;
using System.Collections.Generic;
using System.Linq;
using quadaNix.GFigure.Controls;

namespace quadaNix.GFigure
{
    /// <summary>
    /// 可撤销的操作: one edit that can be done again and taken back.
    /// </summary>
    public interface IAction
    {
        /// <summary>
        /// 执行
        /// </summary>
        void Execute();

        /// <summary>
        /// 撤销
        /// </summary>
        void UnExecute();
    }

    /// <summary>
    /// An action made of two delegates: what doing it does and what taking it back does.
    /// </summary>
    public class CallAction : IAction
    {
        private readonly Action execute;
        private readonly Action unExecute;

        public CallAction(Action execute, Action unExecute)
        {
            this.execute = execute;
            this.unExecute = unExecute;
        }

        public void Execute()
        {
            execute();
        }

        public void UnExecute()
        {
            unExecute();
        }
    }

    /// <summary>
    /// Sets one property, by name, on every target to the same value. The old value of each
    /// target is read when the action is made, so taking it back restores each one.
    /// </summary>
    public class SetPropertyAction : IAction
    {
        private readonly List<object> targets;
        private readonly List<object> oldValues;
        private readonly string propertyName;
        private readonly object newValue;

        public SetPropertyAction(IEnumerable<object> targets, string propertyName, object newValue)
        {
            this.targets = targets.ToList();
            this.propertyName = propertyName;
            this.newValue = newValue;
            this.oldValues = this.targets.Select(t => t.GetType().GetProperty(propertyName).GetValue(t)).ToList();
        }

        public void Execute()
        {
            foreach (object target in targets)
            {
                target.GetType().GetProperty(propertyName).SetValue(target, newValue);
            }
        }

        public void UnExecute()
        {
            for (int i = 0; i < targets.Count; i++)
            {
                targets[i].GetType().GetProperty(propertyName).SetValue(targets[i], oldValues[i]);
            }
        }
    }

    /// <summary>
    /// 撤销/重做栈: every edit of one drawing goes through RecordAction, which runs it and
    /// keeps it for Undo. A new edit drops whatever could be redone.
    /// </summary>
    public class ActionManager
    {
        private readonly Stack<IAction> undoStack = new Stack<IAction>();
        private readonly Stack<IAction> redoStack = new Stack<IAction>();

        /// <summary>
        /// Raised after every record, undo, redo and clear, so views showing the edited values
        /// can read them again.
        /// </summary>
        public event EventHandler CollectionChanged;

        /// <summary>
        /// 是否有撤消操作
        /// </summary>
        public bool CanUndo
        {
            get { return undoStack.Count > 0; }
        }

        /// <summary>
        /// 是否有重做操作
        /// </summary>
        public bool CanRedo
        {
            get { return redoStack.Count > 0; }
        }

        /// <summary>
        /// Runs the action and keeps it as the newest undo step.
        /// </summary>
        public void RecordAction(IAction action)
        {
            action.Execute();
            undoStack.Push(action);
            redoStack.Clear();
            OnChanged(true);
        }

        public void Undo()
        {
            if (!CanUndo)
            {
                return;
            }
            IAction action = undoStack.Pop();
            action.UnExecute();
            redoStack.Push(action);
            OnChanged(true);
        }

        public void Redo()
        {
            if (!CanRedo)
            {
                return;
            }
            IAction action = redoStack.Pop();
            action.Execute();
            undoStack.Push(action);
            OnChanged(true);
        }

        /// <summary>
        /// 清除历史操作记录: forgets every step; nothing is undone and the values stay.
        /// </summary>
        public void Clear()
        {
            undoStack.Clear();
            redoStack.Clear();
            OnChanged(false);
        }

        /// <summary>
        /// An edit (not a clear) also tells the editor that the page content changed.
        /// </summary>
        private void OnChanged(bool edited)
        {
            if (edited)
            {
                PresetEditor.RaiseValueChanged(this);
            }
            CollectionChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
