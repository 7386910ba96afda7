using System.Collections.Generic;
using System.Linq;
using System.Windows;
using quadaNix.GFigure.Controls;

namespace quadaNix.GFigure
{
    /// <summary>
    /// 操作: the undoable edits of a drawing. Each one is done at once and kept in the drawing's
    /// ActionManager, so Undo takes it back.
    /// </summary>
    public static class Actions
    {
        public static void Add(Drawing drawing, IFigure figure)
        {
            AddMany(drawing, new List<IFigure> { figure });
        }

        public static void AddMany(Drawing drawing, List<IFigure> figures)
        {
            List<IFigure> added = figures.ToList();
            drawing.ActionManager.RecordAction(new CallAction(
                () => added.ForEach(drawing.AddFigure),
                () => added.ForEach(drawing.RemoveFigure)));
        }

        /// <summary>
        /// Moves each figure by its own offset (same order as the figures).
        /// </summary>
        public static void MoveMany(Drawing drawing, List<ControlBase> figures, List<Point> offsets)
        {
            List<ControlBase> moved = figures.ToList();
            List<Point> by = offsets.ToList();
            drawing.ActionManager.RecordAction(new CallAction(
                () => Shift(moved, by, 1),
                () => Shift(moved, by, -1)));
        }

        /// <summary>
        /// Gives each figure its own z-order (same order as the figures).
        /// </summary>
        public static void SetZIndex(Drawing drawing, List<ControlBase> figures, List<int> zIndexes)
        {
            List<ControlBase> changed = figures.ToList();
            List<int> newValues = zIndexes.ToList();
            List<int> oldValues = changed.Select(f => f.ZIndex).ToList();
            drawing.ActionManager.RecordAction(new CallAction(
                () => SetZ(changed, newValues),
                () => SetZ(changed, oldValues)));
        }

        /// <summary>
        /// 组合: gives the figures one group ID; an empty ID ungroups them.
        /// </summary>
        public static void Group(Drawing drawing, List<ControlBase> figures, string groupId)
        {
            List<ControlBase> changed = figures.ToList();
            List<string> oldValues = changed.Select(f => f.GroupID).ToList();
            drawing.ActionManager.RecordAction(new CallAction(
                () => changed.ForEach(f => f.GroupID = groupId),
                () =>
                {
                    for (int i = 0; i < changed.Count; i++)
                    {
                        changed[i].GroupID = oldValues[i];
                    }
                }));
        }

        private static void Shift(List<ControlBase> figures, List<Point> offsets, int sign)
        {
            for (int i = 0; i < figures.Count; i++)
            {
                figures[i].MoveTo(figures[i].Pt_X + sign * offsets[i].X, figures[i].Pt_Y + sign * offsets[i].Y);
            }
        }

        private static void SetZ(List<ControlBase> figures, List<int> zIndexes)
        {
            for (int i = 0; i < figures.Count; i++)
            {
                figures[i].ZIndex = zIndexes[i];
            }
        }
    }
}
