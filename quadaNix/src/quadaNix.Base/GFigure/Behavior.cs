using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace quadaNix.GFigure
{
    /// <summary>
    /// 编辑行为: what a drawing does with the mouse and keys on its canvas. A drawing hands each
    /// event to its current behaviour; a behaviour that ignores an event leaves the base method.
    /// </summary>
    public abstract class Behavior
    {
        /// <summary>
        /// 默认行为: the behaviour new drawings take.
        /// </summary>
        public static Behavior Default { get; set; }

        /// <summary>
        /// One new instance of every behaviour type the assembly declares (those that can be made
        /// without arguments).
        /// </summary>
        public static IEnumerable<Behavior> LoadBehaviors(Assembly assembly)
        {
            return assembly.GetTypes()
                .Where(t => typeof(Behavior).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                .Select(t => (Behavior)Activator.CreateInstance(t))
                .ToList();
        }

        /// <summary>
        /// The drawing the behaviour works on now.
        /// </summary>
        public Drawing Drawing { get; internal set; }

        /// <summary>
        /// The page canvas of that drawing.
        /// </summary>
        public DrawingControl ParentCanvas
        {
            get { return Drawing == null ? null : Drawing.Canvas; }
        }

        /// <summary>
        /// The mouse position on the page canvas.
        /// </summary>
        public Point Coordinates(MouseEventArgs e)
        {
            return e.GetPosition(ParentCanvas);
        }

        /// <summary>
        /// The drawing took this behaviour.
        /// </summary>
        public virtual void Started()
        {
        }

        /// <summary>
        /// The drawing is giving this behaviour up.
        /// </summary>
        public virtual void Stopping()
        {
        }

        public virtual void MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        public virtual void MouseMove(object sender, MouseEventArgs e)
        {
        }

        public virtual void MouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        public virtual void KeyDown(object sender, KeyEventArgs e)
        {
        }
    }
}
