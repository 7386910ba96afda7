/*
 * Implements a paste-with-preview editing behavior. When started, it reads the user-edit clipboard
 * list and places a translucent VisualBrush rectangle on the parent canvas for each copied item,
 * offset so the first item sits under the mouse. MouseMove shifts all previews together by the
 * mouse delta and snaps them to alignment offsets reported by Utilities.CheckAlignLine. A left
 * MouseUp hands the previews to a background task that works through the UI dispatcher: it clones
 * each module control, or rebuilds each container's content with fresh bindings, then adds the new
 * figures to the drawing and restores the default behavior. Stopping removes the previews and
 * restores the default behavior without pasting. Route page buttons created by a paste get a
 * Checked handler that re-points the mixer buttons, mute buttons and labels of the same module to
 * a new index window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Shapes;
using System.Xml;
using System.IO;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Data;
using quadaNix.GFigure;
using quadaNix.GFigure.Controls;
using quadaNix.GFigure.Models.DSP;
using quadaNix.GFigure.Models;

namespace UserEdit
{
    public partial class PreviewPaste : Behavior
    {
        /// <summary>
        /// Set once a horizontal snap has been applied. While it is set, MouseMove zeroes the X
        /// part of each step, so the previews stay on the alignment line. It is cleared when the
        /// mouse is more than 5 units in X from startPoint.
        /// </summary>
        private bool xSnapped = false;
        /// <summary>
        /// Vertical counterpart of xSnapped, with the same 5-unit release rule on the Y axis.
        /// </summary>
        private bool ySnapped = false;
        /// <summary>
        /// Holds two arrays of alignment points. Utilities.CheckAlignLine fills them through ref,
        /// and they are passed to Drawing.InvalidRender as a list. Each time a paste or the
        /// behavior ends, the field is replaced by a fresh pair of empty slots.
        /// </summary>
        private Point[][] align = new Point[2][];
        /// <summary>
        /// Canvas position that the previews were last moved relative to. MouseMove measures each
        /// step from it and advances it only by the step it actually applied. While an axis is
        /// snapped, mouse motion on that axis therefore builds up against a fixed point.
        /// </summary>
        private Point startPoint = new Point();
        /// <summary>
        /// Preview rectangles, one per clipboard item, in clipboard order. A null value means no
        /// paste is pending, and MouseMove, MouseUp and Stopping all check for that before touching
        /// previews.
        /// </summary>
        private List<Rectangle> markers = null;

        /// <summary>
        /// Builds one preview per clipboard item and positions all of them by one shared offset, so
        /// the copied group keeps its internal layout and its first item appears under the cursor.
        /// </summary>
        public override void Started()
        {
            // Previews are built only for a non-null clipboard list with at least one item.
            // Otherwise markers stays null and the other handlers leave the canvas alone.
            if (CommonData.ClipBoradUserEdit != null && CommonData.ClipBoradUserEdit.Count > 0)
            {
                {
                    markers = new List<Rectangle>();
                    startPoint = ParentCanvas.MousePosition;
                    // The offset is the mouse position minus the first item's stored point.
                    // Example: first item at (100, 50), mouse at (300, 200), giving offset (200,
                    // 150). A second item stored at (120, 90) is then shown at (320, 240).
                    var offset = startPoint.Minus(new Point(CommonData.ClipBoradUserEdit[0].Pt_X, CommonData.ClipBoradUserEdit[0].Pt_Y));
                    foreach (var item in CommonData.ClipBoradUserEdit)
                    {
                        // The source item's MWidth and MHeight are overwritten with its Rect size,
                        // and the preview below is given the same width and height.
                        item.MWidth = item.Rect.Width;
                        item.MHeight = item.Rect.Height;
                        // The VisualBrush keeps a reference to the source control. MouseUp reads
                        // it back through rectangle.Fill to find what to copy, so the brush is the
                        // only link from a preview to its source.
                        VisualBrush vb = new VisualBrush(item);
                        Rectangle rectangle = new Rectangle();
                        rectangle.Width = item.Rect.Width;
                        rectangle.Height = item.Rect.Height;
                        rectangle.Fill = vb;
                        // At 0.4 opacity the canvas underneath stays visible through the preview.
                        rectangle.Opacity = 0.4;
                        ParentCanvas.Children.Add(rectangle);
                        markers.Add(rectangle);
                        Canvas.SetLeft(rectangle, item.Pt_X + offset.X);
                        Canvas.SetTop(rectangle, item.Pt_Y + offset.Y);
                        // The very large Z index keeps the previews above the other canvas
                        // children while they are dragged.
                        Panel.SetZIndex(rectangle, 590000);
                    }
                }
            }
        }

        /// <summary>
        /// Only the left button completes a paste. On the UI thread this method detaches the
        /// previews, clears the selection and queues the work. Each item's copy is then made inside
        /// a Task, but every item is marshalled back with Dispatcher.Invoke because it creates and
        /// reads WPF elements. A continuation registers the new figures, removes the previews and
        /// switches back to the default behavior. The finally block resets the alignment and snap
        /// state at once, usually before that background work has finished.
        /// </summary>
        public override void MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                try
                {
                    if (markers != null)
                    {
                        // Collects only the rebuilt containers. Module controls are registered one
                        // at a time with Actions.Add inside the loop, so they never enter this
                        // list or the AddMany batch at the end.
                        List<IFigure> newObjects = new List<IFigure>();
                        // The paste takes the markers over, so a later MouseMove, MouseUp or
                        // Stopping leaves them where they were dropped.
                        List<Rectangle> pasteMarkers = markers;
                        markers = null;

                        // The selection is cleared before the copies are created, each with
                        // Selected set to true.
                        Drawing.Figures.ClearSelection();

                        // The work is queued to the thread pool and started from there as a Task,
                        // so MouseUp returns without waiting. The continuation attached to that
                        // Task does the final cleanup.
                        ThreadPool.QueueUserWorkItem(d =>
                        {
                            Task.Run(() =>
                            {
                                // Maps each source alias to a new GUID string, for this paste
                                // only. Source items that share an alias get one shared new alias,
                                // so they keep sharing one among the copies but no longer share it
                                // with the originals. Example: two items with alias A and one with
                                // alias B produce two copies holding one GUID and one copy holding
                                // another.
                                List<KeyValuePair<string, string>> aliasLists = new List<KeyValuePair<string, string>>();
                                // Read once before any copy is added, so figures pasted earlier in
                                // this loop do not change it. Input indices are carried over below
                                // only when this count is zero.
                                int oldFigureCount = CommonData.MCurrentDrawingHost.CurrentDrawing.Figures.Count;
                                // Previews are handled in list order. Each one goes through a
                                // blocking Dispatcher.Invoke at Render priority, so items are
                                // processed strictly one after another.
                                foreach (Rectangle rectangle in pasteMarkers)
                                {
                                    // Stays null when the source has no Alias property or its
                                    // alias is empty. That null is then what gets written to the
                                    // copy's Alias.
                                    string newAlias = null;
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        // The source control is recovered from the preview's
                                        // VisualBrush. A Visual that is not a ControlBase makes
                                        // the whole item do nothing.
                                        var control = (((rectangle.Fill as VisualBrush).Visual) as ControlBase);
                                        if (control != null)
                                        {
                                            // Alias is looked up by reflection, so any control
                                            // type with a public Alias property takes part in the
                                            // remapping. Types without one get no mapping entry.
                                            var aliasProperty = control.GetType().GetProperty("Alias");
                                            if (aliasProperty != null)
                                            {
                                                string _alias = aliasProperty.GetValue(control) as string;
                                                if (!string.IsNullOrEmpty(_alias))
                                                {
                                                    // The first time an alias is seen it gets a new GUID
                                                    // and an entry in aliasLists.
                                                    if (!aliasLists.Any(c => c.Key == _alias))
                                                    {
                                                        newAlias = Guid.NewGuid().ToString();
                                                        aliasLists.Add(new KeyValuePair<string, string>(_alias, newAlias));
                                                    }
                                                    else
                                                    {
                                                        // A repeated source alias reuses the GUID made for
                                                        // its first occurrence.
                                                        newAlias = aliasLists.First(c => c.Key == _alias).Value;
                                                    }
                                                }
                                            }

                                            // Module controls are cloned and added to the drawing
                                            // directly. UsCtrlContainer items instead get new
                                            // content built below. A ControlBase of any other type
                                            // produces no figure.
                                            if (control is ModuleControlBase)
                                            {
                                                // The clone is made against
                                                // CommonData.MCurrentDrawingHost.CurrentDrawing,
                                                // while Actions.Add below registers it with this
                                                // behavior's Drawing.
                                                var copy = control.Clone(CommonData.MCurrentDrawingHost.CurrentDrawing) as ModuleControlBase;
                                                // The new alias is written through the copy's own
                                                // Alias property when that property exists and the
                                                // source's Alias is writable.
                                                var info = copy.GetType().GetProperty("Alias");
                                                if (info != null && aliasProperty.CanWrite)
                                                {
                                                    info.SetValue(copy, newAlias);
                                                }
                                                // Input indices are copied only into a drawing that
                                                // was empty when the paste began. Otherwise each
                                                // clone keeps the InIndex that Clone gave it.
                                                if (oldFigureCount == 0)
                                                {
                                                    // All four cases follow one pattern: cast the source
                                                    // and the copy to the same type, and copy InIndex
                                                    // only when their ChanType values are equal. Other
                                                    // control types are left exactly as cloned.
                                                    switch (control.ControlType)
                                                    {
                                                        case ControlType.UserChan:
                                                            var chan = control as UserChan;
                                                            // The copy's type is checked on its own because
                                                            // Clone's result is only known to be a
                                                            // ModuleControlBase.
                                                            if (chan != null && copy is UserChan)
                                                            {
                                                                var chanCopy = copy as UserChan;
                                                                if (chan.ChanType == chanCopy.ChanType)
                                                                {
                                                                    chanCopy.InIndex = chan.InIndex;
                                                                }
                                                            }
                                                            break;
                                                        case ControlType.UserGain:
                                                            var gain = control as UserGain;
                                                            if (gain != null && copy is UserGain)
                                                            {
                                                                var gainCopy = copy as UserGain;
                                                                if (gain.ChanType == gainCopy.ChanType)
                                                                {
                                                                    gainCopy.InIndex = gain.InIndex;
                                                                }
                                                            }
                                                            break;
                                                        case ControlType.UserLevel:
                                                            var _level = control as UserLevel;
                                                            if (_level != null && copy is UserLevel)
                                                            {
                                                                var levelCopy = copy as UserLevel;
                                                                if (_level.ChanType == levelCopy.ChanType)
                                                                {
                                                                    levelCopy.InIndex = _level.InIndex;
                                                                }
                                                            }
                                                            break;
                                                        case ControlType.UserTextBox:
                                                            var textBox = control as UserTextBox;
                                                            if (textBox != null && copy is UserTextBox)
                                                            {
                                                                var textBoxCopy = copy as UserTextBox;
                                                                if (textBox.ChanType == textBoxCopy.ChanType)
                                                                {
                                                                    textBoxCopy.InIndex = textBox.InIndex;
                                                                }
                                                            }
                                                            break;
                                                    }
                                                }

                                                // Canvas.GetLeft and GetTop give the preview's final
                                                // position, which includes every MouseMove step and
                                                // snap, so the copy lands where the preview was
                                                // dropped.
                                                if (copy != null)
                                                {
                                                    var left = Canvas.GetLeft(rectangle);
                                                    var top = Canvas.GetTop(rectangle);
                                                    copy.MoveTo(left, top);
                                                    copy.Selected = true;
                                                }
                                                // Each module copy is registered immediately on the
                                                // UI thread rather than in the batch that the
                                                // continuation adds.
                                                Actions.Add(Drawing, copy);
                                            }
                                            else if (control is UsCtrlContainer)
                                            {

                                                // The same Visual is read again, this time as a
                                                // UsCtrlContainer, to reach its content and
                                                // container properties.
                                                UsCtrlContainer old_ctrlContainer = (((rectangle.Fill as VisualBrush).Visual) as UsCtrlContainer);

                                                UIElement newContent = null;
                                                UsCtrlContainer ctrlContainer;
                                                // Either meter type gets a freshly constructed meter
                                                // instead of a XAML round trip. Only a source of the
                                                // GFigure meter type passes its Direction on to it.
                                                if (old_ctrlContainer.Content is quadaNix.UI.UserControls.Meter || old_ctrlContainer.Content is quadaNix.GFigure.Controls.Meter)
                                                {
                                                    newContent = new Meter();
                                                    if (old_ctrlContainer.Content is quadaNix.GFigure.Controls.Meter)
                                                    {
                                                        quadaNix.GFigure.Controls.Meter sourceMeter = old_ctrlContainer.Content as quadaNix.GFigure.Controls.Meter;
                                                        Meter meter = newContent as Meter;
                                                        meter.Direction = sourceMeter.Direction;
                                                    }
                                                }
                                                else
                                                {
                                                    //XML修正
                                                    string elementAttributeXML = System.Windows.Markup.XamlWriter.Save(old_ctrlContainer.Content);
                                                    // Content other than a meter is copied by saving it
                                                    // with XamlWriter and loading the text back with
                                                    // XamlReader. XamlWriter does not keep binding
                                                    // expressions, so the switch below rebuilds them.
                                                    // Before loading, the text from the first bare
                                                    // "<Name>" tag through the end of the first
                                                    // "</Name>" tag is cut out, where Name is the
                                                    // content's type name. Example: for a TextBoxExt,
                                                    // the span from "<TextBoxExt>" to the end of
                                                    // "</TextBoxExt>" is removed.
                                                    int dataContextSttIndex = -1;
                                                    int dataContextEndIndex = -1;
                                                    string name = old_ctrlContainer.Content.GetType().Name;
                                                    string s_Ctrl = "<" + name + ">";
                                                    string d_Ctrl = "</" + name + ">";
                                                    dataContextSttIndex = elementAttributeXML.IndexOf(s_Ctrl);
                                                    dataContextEndIndex = elementAttributeXML.IndexOf(d_Ctrl);
                                                    // Both tags must be found at a position greater than
                                                    // 0. If either is missing, the XAML is loaded
                                                    // unchanged.
                                                    if (dataContextSttIndex > 0 && dataContextEndIndex > 0)
                                                    {
                                                        elementAttributeXML = elementAttributeXML.Remove(dataContextSttIndex, dataContextEndIndex - dataContextSttIndex + d_Ctrl.Length);
                                                    }

                                                    StringReader stringReader = new StringReader(elementAttributeXML);
                                                    XmlReader xmlReader = XmlReader.Create(stringReader);
                                                    // The loaded object is cast to UIElement and becomes
                                                    // the content of the new container.
                                                    newContent = (UIElement)XamlReader.Load(xmlReader);
                                                }

                                                // The container itself is cloned into this
                                                // behavior's Drawing and disabled. Its content is
                                                // replaced further down by newContent, not taken
                                                // from the clone.
                                                ctrlContainer = old_ctrlContainer.Clone(Drawing) as UsCtrlContainer;
                                                ctrlContainer.IsEnabled = false;

                                                {
                                                    Control sourceContent = old_ctrlContainer.Content as Control;
                                                    // DSP content gets its module ID, IP address and DSP
                                                    // module type from the source container. Its InIndex
                                                    // comes from the source content's ChanIndex, and
                                                    // only when that content's DataContext is a
                                                    // NotifyData.
                                                    if (newContent is IDSPUserBase)
                                                    {
                                                        IDSPUserBase dspContent = newContent as IDSPUserBase;
                                                        dspContent.ModuelID = old_ctrlContainer.ModuleID;
                                                        dspContent.IPAddr = old_ctrlContainer.IPAddr;
                                                        if (sourceContent.DataContext is NotifyData)
                                                        {
                                                            dspContent.InIndex = (sourceContent.DataContext as NotifyData).ChanIndex;
                                                        }
                                                        dspContent.DSPModuleType = old_ctrlContainer.DSPModuleType;
                                                    }
                                                    // Most cases point the new content at the source
                                                    // content's DataContext and recreate the source's
                                                    // binding, reading the path, and for text the string
                                                    // format, from the source's BindingExpression.
                                                    // AddBindingProperties then records the property and
                                                    // path on the new content. Types with no case, and
                                                    // PresetButton, keep only what the XAML copy
                                                    // produced.
                                                    switch (old_ctrlContainer.UsType)
                                                    {
                                                        case Enum_UsType.ToggleButton:
                                                            {
                                                                CornerToogleButton sourceToggleButton = old_ctrlContainer.Content as CornerToogleButton;
                                                                CornerToogleButton cornerToogleButton = newContent as CornerToogleButton;
                                                                cornerToogleButton.DataContext = sourceToggleButton.DataContext;
                                                                // The new IsChecked binding reuses the source
                                                                // binding's path string, always as TwoWay with
                                                                // PropertyChanged updates.
                                                                BindingExpression sourceBinding = sourceToggleButton.GetBindingExpression(ToggleButton.IsCheckedProperty);
                                                                Binding binding2 = new Binding()
                                                                {
                                                                    Source = sourceToggleButton.DataContext,
                                                                    Path = new PropertyPath(sourceBinding.ParentBinding.Path.Path),
                                                                    Mode = BindingMode.TwoWay,
                                                                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                                                };
                                                                BindingOperations.SetBinding(cornerToogleButton, ToggleButton.IsCheckedProperty, binding2);
                                                                cornerToogleButton.AddBindingProperties(EnumCtrlProperty.IsCheckedProperty, sourceBinding.ParentBinding.Path.Path);
                                                                break;
                                                            }
                                                        // A mixer button is bound to one cell of its
                                                        // router's mix matrix chosen by the source button's
                                                        // indices. Example: InIndex 2 and OutIndex 5 bind
                                                        // IsChecked to MixMatrix[2, 5].Value. With a
                                                        // DataContext that is not an IRouter, only the
                                                        // DataContext is copied and nothing is bound.
                                                        case Enum_UsType.MixerButton:
                                                            {
                                                                EditCornerToggleButton sourceButton = old_ctrlContainer.Content as EditCornerToggleButton;
                                                                EditCornerToggleButton copyButton = newContent as EditCornerToggleButton;
                                                                copyButton.DataContext = sourceButton.DataContext;
                                                                var router = sourceButton.DataContext as IRouter;
                                                                if (router != null)
                                                                {
                                                                    copyButton.InIndex = sourceButton.InIndex;
                                                                    copyButton.OutIndex = sourceButton.OutIndex;
                                                                    // The binding source is the matrix cell object
                                                                    // itself, with path "Value". AddBindingProperties
                                                                    // records the path as "Value" rather than a path
                                                                    // taken from the source binding.
                                                                    Binding cellBinding = new Binding()
                                                                    {
                                                                        Source = router.MixMatrix[sourceButton.InIndex, sourceButton.OutIndex],
                                                                        Path = new PropertyPath("Value"),
                                                                        Mode = BindingMode.TwoWay,
                                                                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                                                    };
                                                                    BindingOperations.SetBinding(copyButton, ToggleButton.IsCheckedProperty, cellBinding);

                                                                    copyButton.AddBindingProperties(EnumCtrlProperty.IsCheckedProperty, "Value");

                                                                    // A MainMixer also has an input gain matrix. Its
                                                                    // cell at the same indices is bound to the button's
                                                                    // Text, which plain routers do not get.
                                                                    if (router is MainMixer)
                                                                    {
                                                                        Binding gainBinding = new Binding()
                                                                        {
                                                                            Source = (router as MainMixer).InputGain[sourceButton.InIndex, sourceButton.OutIndex],
                                                                            Path = new PropertyPath("Value"),
                                                                            Mode = BindingMode.TwoWay,
                                                                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                                                        };
                                                                        BindingOperations.SetBinding(copyButton, CornerToogleButton.TextProperty, gainBinding);

                                                                        copyButton.AddBindingProperties(EnumCtrlProperty.TextProperty, "Value");
                                                                    }
                                                                }
                                                                break;
                                                            }
                                                        // For a mute button the DataContext itself must be a
                                                        // NotifyValue<bool>. IsChecked is bound straight to
                                                        // its Value, and In/Out indices are copied only in
                                                        // that case.
                                                        case Enum_UsType.MixerMuteButton:
                                                            {
                                                                EditCornerToggleButton sourceButton = old_ctrlContainer.Content as EditCornerToggleButton;
                                                                EditCornerToggleButton copyButton = newContent as EditCornerToggleButton;
                                                                copyButton.DataContext = sourceButton.DataContext;
                                                                // A mute button whose DataContext is not a
                                                                // NotifyValue<bool> keeps the copied DataContext
                                                                // with no binding.
                                                                var _bool = sourceButton.DataContext as NotifyValue<bool>;
                                                                if (_bool != null)
                                                                {
                                                                    copyButton.InIndex = sourceButton.InIndex;
                                                                    copyButton.OutIndex = sourceButton.OutIndex;
                                                                    Binding muteBinding = new Binding()
                                                                    {
                                                                        Source = _bool,
                                                                        Path = new PropertyPath("Value"),
                                                                        Mode = BindingMode.TwoWay,
                                                                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                                                    };
                                                                    BindingOperations.SetBinding(copyButton, ToggleButton.IsCheckedProperty, muteBinding);
                                                                    copyButton.AddBindingProperties(EnumCtrlProperty.IsCheckedProperty, "Value");
                                                                }

                                                                break;
                                                            }
                                                        // A slider gets three TwoWay bindings, for its real
                                                        // value, maximum limit and minimum limit. Each path
                                                        // is read from the matching binding on the source
                                                        // slider. The real value is recorded under
                                                        // EnumCtrlProperty.ValueProperty.
                                                        case Enum_UsType.Slider:
                                                            {
                                                                SliderExt sliderExt = old_ctrlContainer.Content as SliderExt;
                                                                BindingExpression sourceBinding = sliderExt.GetBindingExpression(SliderExt.RealValueProperty);
                                                                BindingExpression maxLimitBinding = sliderExt.GetBindingExpression(SliderExt.MaxValueLimitProperty);
                                                                BindingExpression minLimitBinding = sliderExt.GetBindingExpression(SliderExt.MinValueLimitProperty);
                                                                SliderExt sliderExt1 = newContent as SliderExt;
                                                                // IsThumbAutoSize is turned on for every pasted
                                                                // slider, whatever the source slider had.
                                                                sliderExt1.IsThumbAutoSize = true;
                                                                sliderExt1.DataContext = sliderExt.DataContext;
                                                                Binding binding2 = new Binding()
                                                                {
                                                                    Source = sliderExt.DataContext,
                                                                    Path = new PropertyPath(sourceBinding.ParentBinding.Path.Path),
                                                                    Mode = BindingMode.TwoWay,
                                                                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                                                };
                                                                BindingOperations.SetBinding(sliderExt1, SliderExt.RealValueProperty, binding2);
                                                                sliderExt1.AddBindingProperties(EnumCtrlProperty.ValueProperty, sourceBinding.ParentBinding.Path.Path);
                                                                Binding binding3 = new Binding()
                                                                {
                                                                    Source = sliderExt.DataContext,
                                                                    Path = new PropertyPath(maxLimitBinding.ParentBinding.Path.Path),
                                                                    Mode = BindingMode.TwoWay,
                                                                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                                                };
                                                                BindingOperations.SetBinding(sliderExt1, SliderExt.MaxValueLimitProperty, binding3);
                                                                sliderExt1.AddBindingProperties(EnumCtrlProperty.MaxValueProperty, maxLimitBinding.ParentBinding.Path.Path);
                                                                Binding binding4 = new Binding()
                                                                {
                                                                    Source = sliderExt.DataContext,
                                                                    Path = new PropertyPath(minLimitBinding.ParentBinding.Path.Path),
                                                                    Mode = BindingMode.TwoWay,
                                                                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                                                };
                                                                BindingOperations.SetBinding(sliderExt1, SliderExt.MinValueLimitProperty, binding4);
                                                                sliderExt1.AddBindingProperties(EnumCtrlProperty.MinValueProperty, minLimitBinding.ParentBinding.Path.Path);

                                                                break;
                                                            }
                                                        // The source meter may be of either meter type, so
                                                        // the content is tried as the UI meter first and
                                                        // then as the GFigure meter.
                                                        case Enum_UsType.Meter:
                                                            {
                                                                UserControl userControl = old_ctrlContainer.Content as quadaNix.UI.UserControls.Meter;
                                                                if (userControl == null)
                                                                {
                                                                    userControl = old_ctrlContainer.Content as quadaNix.GFigure.Controls.Meter;
                                                                }
                                                                // The source binding is looked for on the UI meter's
                                                                // ValueProperty first and, if that has none, on the
                                                                // GFigure meter's ValueProperty.
                                                                BindingExpression sourceBinding = userControl.GetBindingExpression(quadaNix.UI.UserControls.Meter.ValueProperty);
                                                                if (sourceBinding == null)
                                                                {
                                                                    sourceBinding = userControl.GetBindingExpression(quadaNix.GFigure.Controls.Meter.ValueProperty);
                                                                }
                                                                (newContent as UserControl).DataContext = userControl.DataContext;
                                                                Binding binding2 = new Binding()
                                                                {
                                                                    Source = (old_ctrlContainer.Content as Control).DataContext,
                                                                    Path = new PropertyPath(sourceBinding.ParentBinding.Path.Path),
                                                                    Mode = BindingMode.TwoWay,
                                                                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                                                };
                                                                // The new TwoWay binding is always set on the
                                                                // GFigure meter's ValueProperty, with the source
                                                                // content's DataContext as its source.
                                                                BindingOperations.SetBinding(newContent, quadaNix.GFigure.Controls.Meter.ValueProperty, binding2);
                                                                (newContent as IBindingProperty).AddBindingProperties(EnumCtrlProperty.ValueProperty, sourceBinding.ParentBinding.Path.Path);
                                                                break;
                                                            }
                                                        // An LED copies the source's DataContext and
                                                        // recreates its Value binding from the source path.
                                                        case Enum_UsType.LED:
                                                            {
                                                                ValueLED sourceLed = old_ctrlContainer.Content as ValueLED;
                                                                BindingExpression sourceBinding = sourceLed.GetBindingExpression(ValueLED.ValueProperty);
                                                                (newContent as Control).DataContext = sourceLed.DataContext;
                                                                Binding binding2 = new Binding()
                                                                {
                                                                    Source = sourceLed.DataContext,
                                                                    Path = new PropertyPath(sourceBinding.ParentBinding.Path.Path),
                                                                    Mode = BindingMode.TwoWay,
                                                                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                                                };
                                                                BindingOperations.SetBinding(newContent, ValueLED.ValueProperty, binding2);
                                                                (newContent as IBindingProperty).AddBindingProperties(EnumCtrlProperty.ValueProperty, sourceBinding.ParentBinding.Path.Path);
                                                                break;
                                                            }
                                                        // A step button copies the source's DataContext and
                                                        // recreates its Value binding from the source path.
                                                        case Enum_UsType.StepButton:
                                                            {
                                                                StepButton sourceStepButton = old_ctrlContainer.Content as StepButton;
                                                                BindingExpression sourceBinding = sourceStepButton.GetBindingExpression(StepButton.ValueProperty);
                                                                StepButton stepButton1 = newContent as StepButton;
                                                                stepButton1.DataContext = sourceStepButton.DataContext;
                                                                Binding binding2 = new Binding()
                                                                {
                                                                    Source = sourceStepButton.DataContext,
                                                                    Path = new PropertyPath(sourceBinding.ParentBinding.Path.Path),
                                                                    Mode = BindingMode.TwoWay,
                                                                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                                                };
                                                                BindingOperations.SetBinding(stepButton1, StepButton.ValueProperty, binding2);
                                                                stepButton1.AddBindingProperties(EnumCtrlProperty.ValueProperty, sourceBinding.ParentBinding.Path.Path);
                                                                break;
                                                            }
                                                        // Text boxes carry over the source binding's
                                                        // StringFormat as well as its path.
                                                        case Enum_UsType.TextBox:
                                                            {
                                                                TextBoxExt sourceTextBox = old_ctrlContainer.Content as TextBoxExt;
                                                                (newContent as Control).DataContext = sourceTextBox.DataContext;
                                                                BindingExpression sourceBinding = sourceTextBox.GetBindingExpression(TextBoxExt.DisTextProperty);
                                                                // The recorded binding string joins path and format
                                                                // with a comma. Example: path "Gain" with format
                                                                // "{0:F1}" is stored as "Gain,{0:F1}", and an empty
                                                                // format leaves a trailing comma.
                                                                Binding binding2 = new Binding()
                                                                {
                                                                    Source = sourceTextBox.DataContext,
                                                                    Path = new PropertyPath(sourceBinding.ParentBinding.Path.Path),
                                                                    Mode = BindingMode.TwoWay,
                                                                    StringFormat = sourceBinding.ParentBinding.StringFormat,
                                                                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                                                };
                                                                BindingOperations.SetBinding((newContent as TextBoxExt), TextBoxExt.DisTextProperty, binding2);
                                                                (newContent as IBindingProperty).AddBindingProperties(EnumCtrlProperty.TextProperty, sourceBinding.ParentBinding.Path.Path + "," + sourceBinding.ParentBinding.StringFormat);
                                                                break;
                                                            }
                                                        // Level labels use a OneWay binding, unlike the
                                                        // other cases, and record the same "path,format"
                                                        // string as text boxes.
                                                        case Enum_UsType.LevelLabel:
                                                            {
                                                                quadaNix.GFigure.Controls.LevelLabel sourceLevelLabel = old_ctrlContainer.Content as quadaNix.GFigure.Controls.LevelLabel;
                                                                (newContent as Control).DataContext = sourceLevelLabel.DataContext;
                                                                var sourceBinding = sourceLevelLabel.GetBindingExpression(quadaNix.GFigure.Controls.LevelLabel.TextProperty);
                                                                Binding b = new Binding()
                                                                {
                                                                    Source = sourceLevelLabel.DataContext,
                                                                    Path = new PropertyPath(sourceBinding.ParentBinding.Path.Path),
                                                                    Mode = BindingMode.OneWay,
                                                                    StringFormat = sourceBinding.ParentBinding.StringFormat,
                                                                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                                                };
                                                                BindingOperations.SetBinding(newContent as quadaNix.GFigure.Controls.LevelLabel, quadaNix.GFigure.Controls.LevelLabel.TextProperty, b);
                                                                (newContent as quadaNix.GFigure.Controls.IBindingProperty).AddBindingProperties(EnumCtrlProperty.TextProperty, sourceBinding.ParentBinding.Path.Path + "," + sourceBinding.ParentBinding.StringFormat);
                                                                break;
                                                            }
                                                        // A label gets no binding. It takes the module ID
                                                        // from the source container and the In/Out indices
                                                        // from the source label, which Labels_Sync later
                                                        // uses to find and renumber it.
                                                        case Enum_UsType.Label:
                                                            {
                                                                (newContent as LabelExt).ModuelID = old_ctrlContainer.ModuleID;
                                                                (newContent as LabelExt).InIndex = (old_ctrlContainer.Content as LabelExt).InIndex;
                                                                (newContent as LabelExt).OutIndex = (old_ctrlContainer.Content as LabelExt).OutIndex;
                                                                break;
                                                            }
                                                        // A route page button copies its DataContext and its
                                                        // container's IP address. It then subscribes
                                                        // Page_Click, so checking a pasted page button
                                                        // renumbers the matching controls in its drawing.
                                                        case Enum_UsType.RoutePageButton:
                                                            {
                                                                var b = newContent as RoutePageButton;
                                                                b.DataContext = (old_ctrlContainer.Content as Control).DataContext;
                                                                b.IPAddr = old_ctrlContainer.IPAddr;

                                                                // The handler is attached to this new instance only,
                                                                // so the source button is not affected by it.
                                                                b.Checked += Page_Click;

                                                                break;
                                                            }
                                                        // Preset buttons get nothing beyond the XAML copy.
                                                        case Enum_UsType.PresetButton:
                                                            {
                                                                break;
                                                            }
                                                    }


                                                }
                                                // The rebuilt container takes the new alias, its new
                                                // content and this behavior's Drawing, then is
                                                // sized, moved to the preview's position, selected
                                                // and queued for AddMany.
                                                if (ctrlContainer != null)
                                                {
                                                    var info = ctrlContainer.GetType().GetProperty("Alias");
                                                    if (info != null && aliasProperty.CanWrite)
                                                    {
                                                        info.SetValue(ctrlContainer, newAlias);
                                                    }
                                                    ctrlContainer.Content = newContent;
                                                    ctrlContainer.Drawing = Drawing;
                                                    double left = Canvas.GetLeft(rectangle);
                                                    double top = Canvas.GetTop(rectangle);
                                                    // The quadaNix.UI meter is given a fixed width of 12.
                                                    // Other content takes the source's rendered width.
                                                    if (old_ctrlContainer.Content is quadaNix.UI.UserControls.Meter)
                                                    {
                                                        ctrlContainer.MWidth = 12;
                                                    }
                                                    else
                                                    {
                                                        // Casting ActualWidth to int truncates it before it
                                                        // is stored as a double. Example: 57.8 becomes 57.
                                                        ctrlContainer.MWidth = (double)(int)old_ctrlContainer.ActualWidth;
                                                    }
                                                    // Height is truncated the same way for every content
                                                    // type. Example: 23.9 becomes 23.
                                                    ctrlContainer.MHeight = (double)(int)old_ctrlContainer.ActualHeight;

                                                    // MoveTo uses the preview's final canvas position,
                                                    // so the container appears where the preview was
                                                    // dropped.
                                                    ctrlContainer.MoveTo(left, top);
                                                    ctrlContainer.Selected = true;
                                                    newObjects.Add(ctrlContainer);
                                                }
                                            }
                                        }
                                    }, DispatcherPriority.Render);
                                }
                            }).ContinueWith(task =>
                            {
                                // Runs after the background task finishes, whether or not it
                                // faulted. The previews are therefore always removed and the
                                // default behavior restored; a fault is then shown.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    // Rebuilt containers are registered together in one AddMany
                                    // call, which is skipped when the paste produced none.
                                    if (newObjects.Count > 0)
                                    {
                                        Actions.AddMany(Drawing, newObjects);
                                    }
                                    // Selection change is raised even when the list is empty, for
                                    // example when only module controls were pasted.
                                    Drawing.RaiseSelectionChanged(newObjects);
                                    // Previews are removed on the UI thread here, not in MouseUp,
                                    // so they stay visible until the paste has finished.
                                    pasteMarkers.ForEach(c => ParentCanvas.Children.Remove(c));
                                    pasteMarkers.Clear();
                                    // startPoint is reset so that a later paste starts from the
                                    // mouse position read in Started.
                                    this.startPoint = new Point(0, 0);
                                    // Finishing a paste always switches the drawing back to its
                                    // default behavior, so each paste handles one drop.
                                    CommonData.SetUserEditDefaultBehavior(Drawing);
                                    if (task.IsFaulted)
                                    {
                                        // Task.Run wraps failures in an AggregateException, and
                                        // InnerException is the first exception thrown by the
                                        // work. Only its message is shown.
                                        MessageBox.Show(task.Exception.InnerException.Message);
                                    }
                                });
                            });



                        });
                    }
                }
                catch (Exception ex)
                {

                }
                finally
                {
                    // Runs for every left-button release, including when there were no previews.
                    // It clears alignment points and snap flags and redraws without guides,
                    // usually while the background paste is still running.
                    align = new Point[2][];
                    Drawing.InvalidRender(null);
                    xSnapped = false;
                    ySnapped = false;
                }
            }
        }

        /// <summary>
        /// Handles Checked on pasted route page buttons. The button's parent container and that
        /// container's parent DrawingControl give the drawing to update. With a MainMixer
        /// DataContext, checked first, it re-syncs mixer buttons, mute buttons and labels. With a
        /// Router it re-syncs mixer buttons and labels only.
        /// </summary>
        private void Page_Click(object sender, RoutedEventArgs e)
        {
            // The sender must be a RoutePageButton placed directly inside a UsCtrlContainer.
            RoutePageButton btn = (sender as RoutePageButton);
            var ucc = btn.Parent as UsCtrlContainer;
            var drawingControl = ucc.Parent as DrawingControl;
            // Nothing is synced when the parent is not a DrawingControl or the DataContext is
            // neither type.
            if (btn.DataContext is MainMixer)
            {
                var mm = btn.DataContext as MainMixer;
                if (drawingControl != null)
                {
                    CoreButtons_Sync(drawingControl, btn, mm);
                    CoreButtonMutes_Sync(drawingControl, btn, mm);
                    Labels_Sync(drawingControl, btn);
                }
            }
            else if (btn.DataContext is Router)
            {
                var router = btn.DataContext as Router;
                if (drawingControl != null)
                {
                    CoreButtons_Sync(drawingControl, btn, router);
                    Labels_Sync(drawingControl, btn);
                }
            }
        }

        /// <summary>
        /// Re-points every MixerButton in the drawing whose button has the page button's ModuelID
        /// to the window StartIndex..EndIndex of the MainMixer, binding both the matrix cell and
        /// the input gain.
        /// </summary>
        private void CoreButtons_Sync(DrawingControl drawingControl, RoutePageButton btn, MainMixer mm)
        {
            var inputBtns = drawingControl.Drawing.Figures
                .Where(c => c is UsCtrlContainer
                    && (c as UsCtrlContainer).Content is EditCornerToggleButton
                    && (c as UsCtrlContainer).UsType == Enum_UsType.MixerButton
                    && ((c as UsCtrlContainer).Content as EditCornerToggleButton).ModuelID == btn.ModuelID
            ).OfType<quadaNix.GFigure.UsCtrlContainer>().Select(c => c.Content).OfType<EditCornerToggleButton>().ToList();
            // Min and Max below need at least one button. With none, nothing changes.
            if (inputBtns != null && inputBtns.Count > 0)
            {
                int MinOut = inputBtns.Min(c => c.OutIndex);
                int MaxOut = inputBtns.Max(c => c.OutIndex);
                // INPUT renumbers the input index within each output column. OUTPUT renumbers the
                // output index within each input row.
                switch (btn.InputType)
                {
                    case Enum_InputType.INPUT:
                        {
                            for (int OutIndex = MinOut; OutIndex <= MaxOut; OutIndex++)
                            {
                                // For each output column from the smallest to the largest
                                // OutIndex, the buttons in that column are sorted by InIndex.
                                // Column values with no buttons produce an empty list and do
                                // nothing.
                                List<EditCornerToggleButton> inputsByOut = inputBtns.Where(c => c.OutIndex == OutIndex)
                                    .ToList()
                                    .OrderBy(c => c.InIndex)
                                    .ToList();
                                int inter = 0;
                                foreach (var item in inputsByOut)
                                {
                                    // The window is inclusive, holding EndIndex - StartIndex + 1
                                    // buttons. Example: StartIndex 8, EndIndex 15 and 16 buttons
                                    // in a column: the first 8 get InIndex 8 to 15, are bound and
                                    // shown. The next 8 get InIndex 16 to 23 and are hidden,
                                    // keeping their earlier bindings.
                                    if (inter <= (btn.EndIndex - btn.StartIndex))
                                    {
                                        {
                                            Binding B2 = new Binding() { Source = mm.MixMatrix[inter + btn.StartIndex, item.OutIndex], Path = new PropertyPath("Value"), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
                                            BindingOperations.SetBinding(item, ToggleButton.IsCheckedProperty, B2);
                                        }
                                        {
                                            Binding B2 = new Binding() { Source = mm.InputGain[inter + btn.StartIndex, item.OutIndex], Path = new PropertyPath("Value"), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
                                            BindingOperations.SetBinding(item, CornerToogleButton.TextProperty, B2);
                                        }
                                        item.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        item.Visibility = Visibility.Hidden;
                                    }
                                    // The new index is assigned after binding, so the cell chosen
                                    // above came from inter + StartIndex, not from the button's
                                    // old InIndex.
                                    item.InIndex = inter + btn.StartIndex;
                                    inter++;
                                }
                            }
                        }
                        break;
                    // OUTPUT mirrors INPUT with the roles swapped. Each input row is sorted by
                    // OutIndex, and its k-th button is bound to column StartIndex + k.
                    case Enum_InputType.OUTPUT:
                        {
                            // Rows are walked from the smallest to the largest InIndex found among
                            // the buttons.
                            int MinIn = inputBtns.Min(c => c.InIndex);
                            int MaxIn = inputBtns.Max(c => c.InIndex);
                            for (int InIndex = MinIn; InIndex <= MaxIn; InIndex++)
                            {
                                List<EditCornerToggleButton> inputsByIn = inputBtns.Where(c => c.InIndex == InIndex)
                                    .ToList()
                                    .OrderBy(c => c.OutIndex)
                                    .ToList();
                                int inter = 0;
                                foreach (var item in inputsByIn)
                                {
                                    if (inter <= (btn.EndIndex - btn.StartIndex))
                                    {
                                        {
                                            Binding B2 = new Binding() { Source = mm.MixMatrix[item.InIndex, inter + btn.StartIndex], Path = new PropertyPath("Value"), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
                                            BindingOperations.SetBinding(item, ToggleButton.IsCheckedProperty, B2);
                                        }
                                        {
                                            Binding B2 = new Binding() { Source = mm.InputGain[item.InIndex, btn.StartIndex + inter], Path = new PropertyPath("Value"), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
                                            BindingOperations.SetBinding(item, CornerToogleButton.TextProperty, B2);
                                        }
                                        item.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        item.Visibility = Visibility.Hidden;
                                    }
                                    // Hidden buttons also get a new OutIndex past the window, e.g.
                                    // StartIndex + 8 and above for an 8-wide window.
                                    item.OutIndex = inter + btn.StartIndex;
                                    inter++;
                                }

                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Renumbers the MainMixer mute buttons of the page button's module. These are
        /// one-dimensional: INPUT uses buttons with InIndex of at least 0, bound to InputMute.
        /// OUTPUT uses buttons with OutIndex of at least 0, bound to OutputMute.
        /// </summary>
        private void CoreButtonMutes_Sync(DrawingControl drawingControl, RoutePageButton btn, MainMixer mm)
        {
            {
                var inputBtns = drawingControl.Drawing.Figures
                    .Where(c => c is UsCtrlContainer
                        && (c as UsCtrlContainer).Content is EditCornerToggleButton
                        && (c as UsCtrlContainer).UsType == Enum_UsType.MixerMuteButton
                        && ((c as UsCtrlContainer).Content as EditCornerToggleButton).ModuelID == btn.ModuelID
                ).OfType<quadaNix.GFigure.UsCtrlContainer>().Select(c => c.Content).OfType<EditCornerToggleButton>().ToList();
                if (inputBtns != null && inputBtns.Count > 0)
                {
                    switch (btn.InputType)
                    {
                        case Enum_InputType.INPUT:
                            {
                                // Buttons with a negative InIndex are left out entirely in INPUT
                                // mode. The rest are sorted by InIndex, and the k-th one becomes
                                // index StartIndex + k.
                                var inputsByOut = inputBtns.Where(c => c.InIndex >= 0).ToList().OrderBy(c => c.InIndex).ToList();

                                int inter = 0;
                                foreach (var item in inputsByOut)
                                {
                                    if (inter <= (btn.EndIndex - btn.StartIndex))
                                    {
                                        {
                                            // Example: StartIndex 4 binds the first sorted mute
                                            // button to InputMute[4].Value and the second to
                                            // InputMute[5].Value.
                                            Binding B2 = new Binding() { Source = mm.InputMute[inter + btn.StartIndex], Path = new PropertyPath("Value"), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
                                            BindingOperations.SetBinding(item, ToggleButton.IsCheckedProperty, B2);
                                        }
                                        item.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        item.Visibility = Visibility.Hidden;
                                    }
                                    item.InIndex = inter + btn.StartIndex;
                                    inter++;
                                }
                            }
                            break;
                        case Enum_InputType.OUTPUT:
                            {
                                // In OUTPUT mode the buttons with a negative OutIndex are left
                                // out, and the rest are sorted by OutIndex.
                                var outputsByOut = inputBtns
                                    .Where(c => c.OutIndex >= 0)
                                    .ToList()
                                    .OrderBy(c => c.OutIndex)
                                    .ToList();

                                int inter = 0;
                                foreach (var item in outputsByOut)
                                {
                                    if (inter <= (btn.EndIndex - btn.StartIndex))
                                    {
                                        {
                                            // Only buttons inside the inclusive window are bound
                                            // to OutputMute. The others are hidden but still
                                            // renumbered.
                                            Binding B2 = new Binding() { Source = mm.OutputMute[inter + btn.StartIndex], Path = new PropertyPath("Value"), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
                                            BindingOperations.SetBinding(item, ToggleButton.IsCheckedProperty, B2);
                                        }
                                        item.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        item.Visibility = Visibility.Hidden;
                                    }
                                    item.OutIndex = inter + btn.StartIndex;
                                    inter++;
                                }
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Router version of the MainMixer sync above, with the same grouping, window and
        /// renumbering rules. Routers have no input gain matrix, so only IsChecked is bound to the
        /// mix matrix cell.
        /// </summary>
        private void CoreButtons_Sync(DrawingControl drawingControl, RoutePageButton btn, Router router)
        {
            var inputBtns = drawingControl.Drawing.Figures
                .Where(c => c is UsCtrlContainer
                    && (c as UsCtrlContainer).Content is EditCornerToggleButton
                    && (c as UsCtrlContainer).UsType == Enum_UsType.MixerButton
                    && ((c as UsCtrlContainer).Content as EditCornerToggleButton).ModuelID == btn.ModuelID
            ).OfType<quadaNix.GFigure.UsCtrlContainer>().Select(c => c.Content).OfType<EditCornerToggleButton>().ToList();
            if (inputBtns != null && inputBtns.Count > 0)
            {
                int MinOut = inputBtns.Min(c => c.OutIndex);
                int MaxOut = inputBtns.Max(c => c.OutIndex);
                // INPUT groups by output column and renumbers InIndex. OUTPUT groups by input row
                // and renumbers OutIndex.
                switch (btn.InputType)
                {
                    case Enum_InputType.INPUT:
                        {
                            for (int OutIndex = MinOut; OutIndex <= MaxOut; OutIndex++)
                            {
                                List<EditCornerToggleButton> inputsByOut = inputBtns.Where(c => c.OutIndex == OutIndex)
                                    .ToList()
                                    .OrderBy(c => c.InIndex)
                                    .ToList();
                                int inter = 0;
                                foreach (var item in inputsByOut)
                                {
                                    if (inter <= (btn.EndIndex - btn.StartIndex))
                                    {
                                        {
                                            // Example: StartIndex 0 and a column at OutIndex 3
                                            // bind its first button to MixMatrix[0, 3].Value and
                                            // its second to MixMatrix[1, 3].Value.
                                            Binding B2 = new Binding() { Source = router.MixMatrix[inter + btn.StartIndex, item.OutIndex], Path = new PropertyPath("Value"), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
                                            BindingOperations.SetBinding(item, ToggleButton.IsCheckedProperty, B2);
                                        }
                                        item.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        item.Visibility = Visibility.Hidden;
                                    }
                                    item.InIndex = inter + btn.StartIndex;
                                    inter++;
                                }
                            }
                        }
                        break;
                    case Enum_InputType.OUTPUT:
                        {
                            int MinIn = inputBtns.Min(c => c.InIndex);
                            int MaxIn = inputBtns.Max(c => c.InIndex);
                            for (int InIndex = MinIn; InIndex <= MaxIn; InIndex++)
                            {
                                List<EditCornerToggleButton> inputsByIn = inputBtns.Where(c => c.InIndex == InIndex)
                                    .ToList()
                                    .OrderBy(c => c.OutIndex)
                                    .ToList();
                                int inter = 0;
                                foreach (var item in inputsByIn)
                                {
                                    if (inter <= (btn.EndIndex - btn.StartIndex))
                                    {
                                        {
                                            Binding B2 = new Binding() { Source = router.MixMatrix[item.InIndex, inter + btn.StartIndex], Path = new PropertyPath("Value"), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
                                            BindingOperations.SetBinding(item, ToggleButton.IsCheckedProperty, B2);
                                        }
                                        item.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        item.Visibility = Visibility.Hidden;
                                    }
                                    item.OutIndex = inter + btn.StartIndex;
                                    inter++;
                                }

                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Renumbers the labels of the page button's module to match the new window. Labels inside
        /// the window are shown with a one-based caption, and those past it are hidden.
        /// </summary>
        private void Labels_Sync(DrawingControl drawingControl, RoutePageButton btn)
        {
            // Only Label containers whose LabelExt has the page button's ModuelID are affected.
            var outputBtns = drawingControl.Drawing.Figures
                 .Where(c =>
                     c is UsCtrlContainer
                     && (c as UsCtrlContainer).Content is LabelExt
                     && (c as UsCtrlContainer).UsType == Enum_UsType.Label
                     && ((c as UsCtrlContainer).Content as LabelExt).ModuelID == btn.ModuelID
             ).OfType<quadaNix.GFigure.UsCtrlContainer>().Select(c => c.Content).OfType<LabelExt>().ToList();

            if (outputBtns != null && outputBtns.Count > 0)
            {
                switch (btn.InputType)
                {
                    case Enum_InputType.INPUT:
                        {
                            // Labels with a negative InIndex are left out in INPUT mode. The rest
                            // are sorted by InIndex, so their existing order decides who gets
                            // which new index.
                            var labelBtns = outputBtns.Where(c => c.InIndex >= 0)
                                .ToList()
                                .OrderBy(c => c.InIndex)
                                .ToList();
                            int inter = 0;
                            foreach (var item in labelBtns)
                            {
                                // The index is set before the window check, so hidden labels are
                                // renumbered too but keep their old text.
                                item.InIndex = inter + btn.StartIndex;
                                if (inter <= (btn.EndIndex - btn.StartIndex))
                                {
                                    {
                                        // The caption is one-based. Example: StartIndex 8 gives
                                        // the first label "In 9".
                                        item.Text = "In " + (item.InIndex + 1).ToString();
                                    }
                                    item.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    item.Visibility = Visibility.Hidden;
                                }
                                inter++;
                            }
                        }
                        break;
                    case Enum_InputType.OUTPUT:
                        {
                            // OUTPUT mode mirrors INPUT using OutIndex and an "Out n" caption.
                            // Example: StartIndex 0 gives the first label "Out 1".
                            var labelBtns = outputBtns.Where(c => c.OutIndex >= 0)
                                .ToList()
                                .OrderBy(c => c.OutIndex)
                                .ToList();
                            int inter = 0;
                            foreach (var item in labelBtns)
                            {
                                item.OutIndex = inter + btn.StartIndex;
                                if (inter <= (btn.EndIndex - btn.StartIndex))
                                {
                                    {
                                        item.Text = "Out " + (item.OutIndex + 1).ToString();
                                    }
                                    item.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    item.Visibility = Visibility.Hidden;
                                }
                                inter++;
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Moves all previews by the mouse step since startPoint, applying alignment snaps one axis
        /// at a time. Example: startPoint X 100, mouse X 103, step 3. If CheckAlignLine returns X
        /// 2, the previews move 2, startPoint becomes 102 and xSnapped is set. At mouse X 106 the
        /// step 4 is within 5, so X holds. At 108 the step 6 releases the snap and the previews
        /// move again.
        /// </summary>
        public override void MouseMove(object sender, MouseEventArgs e)
        {
            if (markers != null && markers.Count > 0)
            {
                {
                    // The step is taken from this.Coordinates(e) relative to startPoint, not from
                    // the raw mouse position.
                    Point mousePoint = this.Coordinates(e);
                    Point point = mousePoint.Minus(startPoint);
                    // A snap on an axis is released only once the mouse is more than 5 units from
                    // startPoint on that axis.
                    if (Math.Abs(point.X) > 5)
                    {
                        xSnapped = false;
                    }
                    if (Math.Abs(point.Y) > 5)
                    {
                        ySnapped = false;
                    }
                    // Alignment is checked with the previews at their positions before this step,
                    // and the guide points are written into align.
                    Point align_point = Utilities.CheckAlignLine(markers, Drawing, ref align);
                    // While snapped, the axis step is zero. Otherwise a non-zero alignment value
                    // replaces the mouse step on that axis and starts a snap.
                    if (xSnapped)
                    {
                        point.X = 0;
                    }
                    else
                    {
                        if (align_point.X != 0)
                        {
                            point = new Point(align_point.X, point.Y);
                            xSnapped = true;
                        }
                    }
                    if (ySnapped)
                    {
                        point.Y = 0;
                    }
                    else
                    {
                        if (align_point.Y != 0)
                        {
                            point = new Point(point.X, align_point.Y);
                            ySnapped = true;
                        }
                    }
                    // All previews move by the same step, so the group keeps its layout.
                    foreach (var item in markers)
                    {
                        Canvas.SetLeft(item, Canvas.GetLeft(item) + point.X);
                        Canvas.SetTop(item, Canvas.GetTop(item) + point.Y);
                    }

                    // startPoint advances by the step actually applied, not to the mouse position,
                    // so any snapped remainder is measured again on the next move.
                    startPoint.X += point.X;
                    startPoint.Y += point.Y;
                    // The alignment points are passed to InvalidRender as a list on each move.
                    Drawing.InvalidRender(align.ToList());
                }
            }
        }

        /// <summary>
        /// Cancels a pending paste. It removes any previews from the canvas, clears the alignment
        /// and snap state and switches the drawing back to its default behavior.
        /// </summary>
        public override void Stopping()
        {
            try
            {
                // Previews exist only between Started and a completed MouseUp. Once MouseUp has
                // taken them over, there is nothing to remove here.
                if (markers != null)
                {
                    foreach (Rectangle item in markers)
                    {
                        ParentCanvas.Children.Remove(item);
                    }
                    markers.Clear();
                    markers = null;
                }
            }
            catch
            {

            }
            finally
            {
                // Drawing is checked for null before the redraw. The default behavior is restored
                // whether or not removing the previews succeeded.
                if (Drawing != null)
                {
                    Drawing.InvalidRender(null);
                }
                // Restoring the default behavior runs every time, so the paste behavior never
                // outlives a stop.
                CommonData.SetUserEditDefaultBehavior(this.Drawing);
                align = new Point[2][];
                xSnapped = false;
                ySnapped = false;
            }
        }
    }
}
