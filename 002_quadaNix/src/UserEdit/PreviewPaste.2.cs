using quadaNix.GFigure;
using quadaNix.GFigure.CtrlExtensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using System.Xml.Linq;
using System.Xml;
using System.IO;
using quadaNix.GFigure.Controls;
using quadaNix.GFigure.Models;
using quadaNix.GFigure.Models.DSP;
using System.Windows.Data;

namespace UserEdit
{
    /// <summary>
    /// 预览粘贴行为
    /// </summary>
    public class PreviewPaste : Behavior
    {
        #region Private Members
        /// <summary>
        /// 选择框
        /// </summary>
        List<Rectangle> _lstRect = null;

        /// <summary>
        /// 鼠标按下位置点
        /// </summary>
        Point _ptMouseDown = new Point();

        /// <summary>
        /// True while the previews are snapped to a vertical guide on the X axis. While it is true,
        /// horizontal moves are held at zero until the pointer leaves the 5-unit dead zone (see
        /// MouseMove).
        /// </summary>
        Boolean curHIsEquel;

        /// <summary>
        /// The same as curHIsEquel, but for the Y axis.
        /// </summary>
        Boolean curVIsEquel;

        /// <summary>
        /// Alignment guide points filled in by Utilities.CheckAlignLine and passed to
        /// Drawing.InvalidRender for drawing. The constructor, MouseUp and Stopping reset it to two
        /// empty slots so that old guides are not drawn again.
        /// </summary>
        Point[][] lstPt = new Point[2][];
        #endregion

        #region Override
        /// <summary>
        /// 开始行为时
        /// </summary>
        public override void Started()
        {
            // With nothing on the clipboard, _lstRect stays null. MouseMove and MouseUp then do
            // nothing, because both check _lstRect first.
            if (CommonData.ClipBoradUserEdit == null || CommonData.ClipBoradUserEdit.Count <= 0)
                return;
            _lstRect = new List<Rectangle>();

            Point ptMousePos = this.ParentCanvas.MousePosition;
            _ptMouseDown = ptMousePos;

            // This offset moves the first clipboard figure's top-left corner onto the pointer.
            // Every other figure gets the same offset, so the group keeps its copied layout. For
            // example, with the pointer at (300,200) and the first figure at (100,50), the offset
            // is (200,150), and a figure at (120,90) is previewed at (320,240).
            var offset = ptMousePos.Minus(new Point(CommonData.ClipBoradUserEdit[0].Pt_X, CommonData.ClipBoradUserEdit[0].Pt_Y));

            foreach (var fig in CommonData.ClipBoradUserEdit)
            {
                // The model size is taken from the figure's current Rect so that the clones made
                // on click get the same size.
                fig.MWidth = fig.Rect.Width;

                fig.MHeight = fig.Rect.Height;

                // The brush paints the live original visual, so each preview looks exactly like
                // its source. MouseUp later gets the source control back through this brush's
                // Visual. The preview Fill must therefore stay a VisualBrush over the original.
                VisualBrush vb = new VisualBrush(fig as Visual);
                Rectangle rect = new Rectangle();
                rect.Width = fig.Rect.Width;
                rect.Height = fig.Rect.Height;
                rect.Fill = vb;
                // The previews are see-through, so the guides and existing controls under them
                // stay visible while positioning.
                rect.Opacity = 0.4;
                this.ParentCanvas.Children.Add(rect);
                _lstRect.Add(rect);

                Canvas.SetLeft(rect, fig.Pt_X + offset.X);
                Canvas.SetTop(rect, fig.Pt_Y + offset.Y);
                // A very high Z-index keeps the previews above every placed figure while they
                // follow the mouse.
                Panel.SetZIndex(rect, 590000);
            }
        }

        /// <summary>
        /// 鼠标左键抬起时
        /// </summary>
        public override void MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                try
                {
                    if (_lstRect != null)
                    {
                        List<IFigure> list = new List<IFigure>();
                        // The old selection is cleared first, so that after the paste only the new
                        // copies end up selected.
                        Drawing.Figures.ClearSelection();

                        // The loop runs off the UI thread. Each preview is handled in its own
                        // Dispatcher.Invoke at Render priority, because cloning and binding touch
                        // WPF objects that must be used on the UI thread. The continuation runs
                        // only after all previews have been processed.
                        System.Threading.ThreadPool.QueueUserWorkItem((w) =>
                        {
                            Task.Run(() =>
                            {
                                // The figure count is read once, before any copies are added. So
                                // the channel-index copy below applies to every pasted module only
                                // when the drawing was empty at the time of the click.
                                int controlCount = CommonData.MCurrentDrawingHost.CurrentDrawing.Figures.Count;

                                foreach (var rect in _lstRect)
                                {
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        var rectVisual = (rect.Fill as VisualBrush).Visual;
                                        var rectControl = rectVisual as ControlBase;

                                        if (rectControl != null)
                                        {
                                            if (rectControl is ModuleControlBase)
                                            {
                                                var fig = (rectControl.Clone(CommonData.MCurrentDrawingHost.CurrentDrawing)) as ModuleControlBase;

                                                // When pasting into an empty drawing, a module keeps
                                                // its source channel index, but only if the source
                                                // and the clone have the same ChanType. In every
                                                // other case the clone keeps the InIndex that Clone
                                                // gave it.
                                                if (controlCount == 0)
                                                {
                                                    switch (rectControl.ControlType)
                                                    {
                                                        case ControlType.UserChan:
                                                            if(rectControl is UserChan )
                                                            {
                                                                var userChan = rectControl as UserChan;
                                                                if(fig is UserChan)
                                                                {
                                                                    var chan = fig as UserChan;
                                                                    if(userChan.ChanType == chan.ChanType)
                                                                    {
                                                                        chan.InIndex = userChan.InIndex;
                                                                    }
                                                                }
                                                            }                                                            
                                                            break;
                                                        case ControlType.UserGain:
                                                            if (rectControl is UserGain)
                                                            {
                                                                var userChan = rectControl as UserGain;
                                                                if (fig is UserGain)
                                                                {
                                                                    var chan = fig as UserGain;
                                                                    if (userChan.ChanType == chan.ChanType)
                                                                    {
                                                                        chan.InIndex = userChan.InIndex;
                                                                    }
                                                                }
                                                            }
                                                            break;
                                                        case ControlType.UserLevel:
                                                            if (rectControl is UserLevel)
                                                            {
                                                                var userChan = rectControl as UserLevel;
                                                                if (fig is UserLevel)
                                                                {
                                                                    var chan = fig as UserLevel;
                                                                    if (userChan.ChanType == chan.ChanType)
                                                                    {
                                                                        chan.InIndex = userChan.InIndex;
                                                                    }
                                                                }
                                                            }
                                                            break;
                                                        case ControlType.UserTextBox:
                                                            if (rectControl is UserTextBox)
                                                            {
                                                                var userChan = rectControl as UserTextBox;
                                                                if (fig is UserTextBox)
                                                                {
                                                                    var chan = fig as UserTextBox;
                                                                    if (userChan.ChanType == chan.ChanType)
                                                                    {
                                                                        chan.InIndex = userChan.InIndex;
                                                                    }
                                                                }
                                                            }
                                                            break;
                                                        default:
                                                            break;
                                                    }
                                                }

                                                // The position comes from the preview's final canvas
                                                // spot, so the copy lands where the user saw it.
                                                if (fig != null)
                                                {
                                                    var left = Canvas.GetLeft(rect);
                                                    var top = Canvas.GetTop(rect);
                                                    fig.MoveTo(left, top);
                                                    fig.Selected = true;
                                                }

                                                // Modules are added one at a time here. Container
                                                // copies are gathered in a list and added together
                                                // in the continuation.
                                                Actions.Add(Drawing, fig);
                                            }
                                            else if (rectControl is UsCtrlContainer)
                                            {
                                                UsCtrlContainer usCtrl = (rect.Fill as VisualBrush).Visual as UsCtrlContainer;

                                                UIElement uiElement = null;

                                                // Meters of both kinds are always rebuilt as a new
                                                // GFigure Meter and are not copied through XAML.
                                                // Only the GFigure kind has a Direction to carry
                                                // over.
                                                if (usCtrl.Content is quadaNix.UI.UserControls.Meter || usCtrl.Content is quadaNix.GFigure.Controls.Meter)
                                                {
                                                    uiElement = new quadaNix.GFigure.Controls.Meter();

                                                    if (usCtrl.Content is quadaNix.GFigure.Controls.Meter)
                                                    {
                                                        var usMeter = usCtrl.Content as quadaNix.GFigure.Controls.Meter;
                                                        var meter = uiElement as quadaNix.GFigure.Controls.Meter;
                                                        meter.Direction = usMeter.Direction;
                                                    }
                                                }
                                                else
                                                {
                                                    // The content is copied by saving it to XAML and
                                                    // loading it back. This makes a separate element
                                                    // instead of reusing the one in the source
                                                    // container.
                                                    var xamlText = System.Windows.Markup.XamlWriter.Save(usCtrl.Content);
                                                    int nStartIndex = -1;
                                                    int nEndIndex = -1;
                                                    var className = usCtrl.Content.GetType().Name;
                                                    // This removes the nested "<c:Name>…</c:Name>"
                                                    // element block for the content's own type name
                                                    // before loading. The cut spans from the start tag
                                                    // to the end of the closing tag. For example, with
                                                    // the start tag at 40, the closing tag at 100 and a
                                                    // closing-tag length of 12, 72 characters are
                                                    // removed. The cut happens only when both tags are
                                                    // found after position 0.
                                                    string classStartName = "<c:" + className + ">";
                                                    string classEndName = "</c:"+className+">";
                                                    nStartIndex = xamlText.IndexOf(classStartName);
                                                    nEndIndex = xamlText.IndexOf(classEndName);
                                                    if (nStartIndex > 0 && nEndIndex > 0)
                                                    {
                                                        xamlText = xamlText.Remove(nStartIndex, nEndIndex - nStartIndex + classEndName.Length);
                                                    }

                                                    var sr = new StringReader(xamlText);
                                                    var xr = XmlReader.Create(sr);
                                                    uiElement = (UIElement)System.Windows.Markup.XamlReader.Load(xr);
                                                }

                                                // A cloned container starts disabled. The content
                                                // built above is put into it once the bindings are
                                                // rebuilt.
                                                var usCtrlContainer = usCtrl.Clone(Drawing) as UsCtrlContainer;
                                                usCtrlContainer.IsEnabled = false;

                                                // Device identity is copied onto the new content. If
                                                // the old content's DataContext is NotifyData, its
                                                // ChanIndex becomes the new InIndex.
                                                if(uiElement is IDSPUserBase)
                                                {
                                                    var userBaseOld = usCtrl.Content as Control;
                                                    var createUSR = uiElement as IDSPUserBase;                                                    
                                                    createUSR.ModuelID = usCtrl.ModuleID;
                                                    createUSR.IPAddr = usCtrl.IPAddr;
                                                    if (userBaseOld.DataContext is NotifyData)
                                                    {
                                                        createUSR.InIndex = (userBaseOld.DataContext as NotifyData).ChanIndex;
                                                    }

                                                    createUSR.DSPModuleType = usCtrl.DSPModuleType;
                                                }

                                                // Bindings are not carried over by the XAML round
                                                // trip, so each kind of content is bound again here.
                                                // The new binding uses the old binding's path
                                                // against the old DataContext. AddBindingProperties
                                                // records the same property and path pair on the new
                                                // control.
                                                switch (usCtrl.UsType)
                                                {
                                                    case Enum_UsType.ToggleButton:
                                                        var con = usCtrl.Content as CornerToogleButton;
                                                        var conNew = uiElement as CornerToogleButton;
                                                        conNew.DataContext = con.DataContext;
                                                        // This case assumes the source button has a binding
                                                        // on IsChecked. Only its path is reused.
                                                        var bindingExpress = con.GetBindingExpression(CornerToogleButton.IsCheckedProperty);
                                                        Binding b = new Binding()
                                                        {
                                                            Source = con.DataContext,
                                                            Path = new PropertyPath(bindingExpress.ParentBinding.Path.Path),
                                                            Mode = BindingMode.TwoWay,
                                                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                                        };

                                                        BindingOperations.SetBinding(conNew, CornerToogleButton.IsCheckedProperty, b);

                                                        conNew.AddBindingProperties(EnumCtrlProperty.IsCheckedProperty, bindingExpress.ParentBinding.Path.Path);
                                                        break;

                                                    case Enum_UsType.MixerButton:
                                                        var con1 = usCtrl.Content as EditCornerToggleButton;
                                                        var conNew1 = uiElement as EditCornerToggleButton;
                                                        conNew1.DataContext = con1.DataContext;

                                                        // Matrix buttons are bound by their own InIndex and
                                                        // OutIndex into the router's MixMatrix cell, not by
                                                        // a copied path. Without a router, the copy gets the
                                                        // DataContext and no binding.
                                                        var router = con1.DataContext as IRouter;
                                                        if (router != null)
                                                        {
                                                            conNew1.InIndex = con1.InIndex;
                                                            conNew1.OutIndex = con1.OutIndex;

                                                            b = new Binding()
                                                            {
                                                                Source = router.MixMatrix[con1.InIndex, con1.OutIndex],
                                                                Path = new PropertyPath("NotifyValue.Value"),
                                                                Mode = BindingMode.TwoWay,
                                                                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                                            };

                                                            BindingOperations.SetBinding(conNew1, CornerToogleButton.IsCheckedProperty, b);

                                                            conNew1.AddBindingProperties(EnumCtrlProperty.IsCheckedProperty, "NotifyValue.Value");

                                                            // Only a MainMixer has a per-cell input gain. It is
                                                            // shown as the button's Text, at the same InIndex
                                                            // and OutIndex as the matrix cell.
                                                            if (router is MainMixer)
                                                            {
                                                                b = new Binding()
                                                                {
                                                                    Source = (router as MainMixer).InputGain[con1.InIndex, con1.OutIndex],
                                                                    Path = new PropertyPath("NotifyValue.Value"),
                                                                    Mode = BindingMode.TwoWay,
                                                                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                                                };

                                                                BindingOperations.SetBinding(conNew1, EditCornerToggleButton.TextProperty, b);

                                                                conNew1.AddBindingProperties(EnumCtrlProperty.TextProperty, "NotifyValue.Value");
                                                            }                                                            
                                                        }

                                                        break;

                                                    case Enum_UsType.MixerMuteButton:
                                                        var eTB = usCtrl.Content as EditCornerToggleButton;
                                                        var eTbn = uiElement as EditCornerToggleButton;
                                                        eTbn.DataContext = eTB.DataContext;

                                                        // A mute button's DataContext is itself the
                                                        // NotifyValue<bool>. The binding is made only when
                                                        // the DataContext has that type.
                                                        var router1 = eTB.DataContext as NotifyValue<bool>;
                                                        if (router1 != null)
                                                        {
                                                            eTbn.InIndex = eTB.InIndex;
                                                            eTbn.OutIndex = eTB.OutIndex;

                                                            var b1 = new Binding()
                                                            {
                                                                Source = router1,
                                                                Path = new PropertyPath("NotifyValue.Value"),
                                                                Mode = BindingMode.TwoWay,
                                                                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                                            };

                                                            BindingOperations.SetBinding(eTbn, CornerToogleButton.IsCheckedProperty, b1);

                                                            eTbn.AddBindingProperties(EnumCtrlProperty.IsCheckedProperty, "NotifyValue.Value");
                                                        }
                                                        break;
                                                    case Enum_UsType.Slider:
                                                        var slider = usCtrl.Content as SliderExt;
                                                        // All three slider bindings are read from the source
                                                        // before the copy is made. Each one must exist on
                                                        // the source slider.
                                                        var real = slider.GetBindingExpression(SliderExt.RealValueProperty);
                                                        var max = slider.GetBindingExpression(SliderExt.MaxValueLimitProperty);
                                                        var min = slider.GetBindingExpression(SliderExt.MinValueLimitProperty);

                                                        var runSlider = uiElement as SliderExt;
                                                        runSlider.IsThumbAutoSize = true;
                                                        runSlider.DataContext = slider.DataContext;

                                                        Binding b2 = new Binding()
                                                        {
                                                            Source = slider.DataContext,
                                                            Path = new PropertyPath(real.ParentBinding.Path.Path),
                                                            Mode = BindingMode.TwoWay,
                                                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                                        };

                                                        BindingOperations.SetBinding(runSlider, SliderExt.RealValueProperty, b2);

                                                        runSlider.AddBindingProperties(EnumCtrlProperty.ValueProperty, real.ParentBinding.Path.Path);

                                                        b2 = new Binding()
                                                        {
                                                            Source = slider.DataContext,
                                                            Path = new PropertyPath(max.ParentBinding.Path.Path),
                                                            Mode = BindingMode.TwoWay,
                                                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                                        };

                                                        BindingOperations.SetBinding(runSlider, SliderExt.MaxValueLimitProperty, b2);

                                                        runSlider.AddBindingProperties(EnumCtrlProperty.MaxValueProperty, max.ParentBinding.Path.Path);

                                                        b2 = new Binding()
                                                        {
                                                            Source = slider.DataContext,
                                                            Path = new PropertyPath(min.ParentBinding.Path.Path),
                                                            Mode = BindingMode.TwoWay,
                                                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                                        };

                                                        BindingOperations.SetBinding(runSlider, SliderExt.MinValueLimitProperty, b2);

                                                        runSlider.AddBindingProperties(EnumCtrlProperty.MinValueProperty, min.ParentBinding.Path.Path);
                                                        break;

                                                    case Enum_UsType.Meter:
                                                        // The source may be either meter kind. The Value
                                                        // binding is looked up under the matching kind's
                                                        // property. The new control is always a GFigure
                                                        // Meter, so the binding is set on that type's
                                                        // ValueProperty.
                                                        UserControl meter = usCtrl.Content as quadaNix.UI.UserControls.Meter;

                                                        if (meter == null)
                                                        {
                                                            meter = usCtrl.Content as quadaNix.GFigure.Controls.Meter;
                                                        }

                                                        var meterVal = meter.GetBindingExpression(quadaNix.UI.UserControls.Meter.ValueProperty);

                                                        if (meterVal == null)
                                                        {
                                                            meterVal = meter.GetBindingExpression(quadaNix.GFigure.Controls.Meter.ValueProperty);
                                                        }
                                                        
                                                        (uiElement as UserControl).DataContext = meter.DataContext;

                                                        b2 = new Binding()
                                                        {
                                                            Source = (usCtrl.Content as Control).DataContext,
                                                            Path = new PropertyPath(meterVal.ParentBinding.Path.Path),
                                                            Mode = BindingMode.TwoWay,
                                                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                                        };

                                                        BindingOperations.SetBinding(uiElement, quadaNix.GFigure.Controls.Meter.ValueProperty, b2);

                                                        (uiElement as IBindingProperty).AddBindingProperties(EnumCtrlProperty.ValueProperty, meterVal.ParentBinding.Path.Path);
                                                        break;

                                                    case Enum_UsType.LED:
                                                        var led = usCtrl.Content as ValueLED;
                                                        var valExp = led.GetBindingExpression(ValueLED.ValueProperty);
                                                        (uiElement as Control).DataContext = led.DataContext;

                                                        Binding b4 = new Binding()
                                                        {
                                                            Source = led.DataContext,
                                                            Path = new PropertyPath(valExp.ParentBinding.Path.Path),
                                                            Mode = BindingMode.TwoWay,
                                                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                                        };

                                                        BindingOperations.SetBinding(uiElement, ValueLED.ValueProperty, b4);

                                                        (uiElement as IBindingProperty).AddBindingProperties(EnumCtrlProperty.ValueProperty, valExp.ParentBinding.Path.Path);
                                                        break;

                                                    case Enum_UsType.StepButton:
                                                        var levelS = usCtrl.Content as StepButton;
                                                        var valueExp = levelS.GetBindingExpression(StepButton.ValueProperty);
                                                        var levelS1 = uiElement as StepButton;
                                                        levelS1.DataContext = levelS.DataContext;

                                                        Binding b5 = new Binding()
                                                        {
                                                            Source = levelS.DataContext,
                                                            Path = new PropertyPath(valueExp.ParentBinding.Path.Path),
                                                            Mode = BindingMode.TwoWay,
                                                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                                        };

                                                        BindingOperations.SetBinding(levelS1, StepButton.ValueProperty, b5);

                                                        levelS1.AddBindingProperties(EnumCtrlProperty.ValueProperty, valueExp.ParentBinding.Path.Path);
                                                        break;

                                                    case Enum_UsType.TextBox:
                                                        var textBox = usCtrl.Content as TextBoxExt;
                                                        (uiElement as Control).DataContext = textBox.DataContext;
                                                        var dispTextExp = textBox.GetBindingExpression(TextBoxExt.DisTextProperty);

                                                        Binding b7 = new Binding()
                                                        {
                                                            Source = textBox.DataContext,
                                                            Path = new PropertyPath(dispTextExp.ParentBinding.Path.Path),
                                                            Mode = BindingMode.TwoWay,
                                                            StringFormat = dispTextExp.ParentBinding.StringFormat,
                                                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                                        };

                                                        BindingOperations.SetBinding(uiElement, TextBoxExt.DisTextProperty, b7);

                                                        (uiElement as IBindingProperty).AddBindingProperties(EnumCtrlProperty.TextProperty, dispTextExp.ParentBinding.Path.Path + ", " + dispTextExp.ParentBinding.StringFormat);
                                                        break;

                                                    case Enum_UsType.LevelLabel:
                                                        var led1 = usCtrl.Content as LevelLabel;
                                                        (uiElement as Control).DataContext = led1.DataContext;
                                                        var textExp = led1.GetBindingExpression(LevelLabel.TextProperty);
                                                        b7 = new Binding()
                                                        {
                                                            Source = led1.DataContext,
                                                            Path = new PropertyPath(textExp.ParentBinding.Path.Path),
                                                            Mode = BindingMode.OneWay,
                                                            StringFormat = textExp.ParentBinding.StringFormat,
                                                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                                        };

                                                        BindingOperations.SetBinding(uiElement, LevelLabel.TextProperty, b7);

                                                        (uiElement as IBindingProperty).AddBindingProperties(EnumCtrlProperty.TextProperty, textExp.ParentBinding.Path.Path + ", " + textExp.ParentBinding.StringFormat);

                                                        break;
                                                    // Labels get no binding. They take the module ID and
                                                    // both indexes from the source, which lets
                                                    // UpdatePageLabels find and renumber them later.
                                                    case Enum_UsType.Label:
                                                        (uiElement as LabelExt).ModuelID = usCtrl.ModuleID;
                                                        (uiElement as LabelExt).InIndex = (usCtrl.Content as LabelExt).InIndex;
                                                        (uiElement as LabelExt).OutIndex = (usCtrl.Content as LabelExt).OutIndex;
                                                        break;
                                                    case Enum_UsType.RoutePageButton:
                                                        var rpb = (RoutePageButton)uiElement;
                                                        rpb.DataContext = (usCtrl.Content as Control).DataContext;
                                                        rpb.IPAddr = usCtrl.IPAddr;

                                                        // The page handler is hooked up only on pasted
                                                        // copies. Checking the button re-points the other
                                                        // controls of the same module in this drawing.
                                                        rpb.Checked += Rpb_Click;
                                                        break;

                                                    case Enum_UsType.PresetButton:
                                                        break;

                                                    default:
                                                        break;
                                                }

                                                if (usCtrlContainer != null)
                                                {
                                                    usCtrlContainer.Content = uiElement;
                                                    usCtrlContainer.Drawing = Drawing;
                                                    var left = Canvas.GetLeft(rect);
                                                    var top = Canvas.GetTop(rect);

                                                    // A pasted meter from quadaNix.UI gets a fixed width
                                                    // of 12. The other kinds keep the rendered width of
                                                    // their source container.
                                                    if (usCtrl.Content is quadaNix.UI.UserControls.Meter)
                                                    {
                                                        usCtrlContainer.MWidth = 12;
                                                    }
                                                    else
                                                    {
                                                        usCtrlContainer.MWidth = (Int32)usCtrl.ActualWidth;
                                                    }

                                                    usCtrlContainer.MHeight = (Int32)usCtrl.ActualHeight;

                                                    usCtrlContainer.MoveTo(left, top);
                                                    usCtrlContainer.Selected = true;

                                                    list.Add(usCtrlContainer);
                                                }
                                            }
                                        }

                                    }, System.Windows.Threading.DispatcherPriority.Render);
                                }
                            }).ContinueWith((taks) =>
                            {
                                // The continuation runs after every preview has been handled. It
                                // then adds the gathered containers as one batch, reports the new
                                // selection, removes the previews and switches back to the default
                                // behavior.
                                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                {
                                    if (list.Count > 0)
                                    {
                                        Actions.AddMany(Drawing, list);
                                    }

                                    Drawing.RaiseSelectionChanged(list);

                                    // Previews are removed only here, after the copies exist.
                                    // Removing them earlier would leave nothing behind the brushes
                                    // used above.
                                    _lstRect.ForEach(Rect2 => this.ParentCanvas.Children.Remove(Rect2));
                                    _lstRect.Clear();
                                    _ptMouseDown = new Point(0, 0);
                                    CommonData.SetUserEditDefaultBehavior(Drawing);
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
                    // This finally block runs as soon as the work is queued, before the copies are
                    // placed. It only clears the guides and the snap state.
                    lstPt = new Point[2][];
                    Drawing.InvalidRender(null);
                    curHIsEquel = false;
                    curVIsEquel = false;
                }
            }
        }

        /// <summary>
        /// 分页按钮选中
        /// </summary>
        private void Rpb_Click(object sender, RoutedEventArgs e)
        {
            // The sender is expected to be a RoutePageButton inside a UsCtrlContainer. The drawing
            // is reached through that container's parent.
            var btn = (RoutePageButton)sender;
            var parent = (btn.Parent as UsCtrlContainer).Parent as DrawingControl;

            if (btn.DataContext is MainMixer)
            {
                var Matrix = btn.DataContext as MainMixer;

                if (parent != null)
                {
                    // Only matrix buttons of the same module as the page button are paged. Mute
                    // buttons and labels are handled afterwards.
                    var toggeleBtns = parent.Drawing.Figures.Where(c => c is UsCtrlContainer
                    && (c as UsCtrlContainer).Content is EditCornerToggleButton
                     && (c as UsCtrlContainer).UsType == Enum_UsType.MixerButton
                     && ((c as UsCtrlContainer).Content as EditCornerToggleButton).ModuelID == btn.ModuelID)
                        .Select(m => (m as UsCtrlContainer).Content)
                        .OfType<EditCornerToggleButton>().ToList();
                    if (toggeleBtns != null && toggeleBtns.Count > 0)
                    {
                        switch (btn.InputType)
                        {
                            case Enum_InputType.INPUT:
                                // INPUT paging goes through each output column from the lowest to
                                // the highest OutIndex. Inside a column, the buttons are ordered
                                // by their current InIndex and given rows StartIndex through
                                // EndIndex.
                                var outIndexMin = toggeleBtns.Min(c => c.OutIndex);
                                var outIndexMax = toggeleBtns.Max(c => c.OutIndex);

                                for (int j = outIndexMin; j <= outIndexMax; j++)
                                {
                                    var ctr = toggeleBtns.Where(c => c.OutIndex == j).ToList().OrderBy(k => k.InIndex).ToList();

                                    var curRow = 0;
                                    foreach (var item in ctr)
                                    {
                                        // For example, with StartIndex 8 and EndIndex 15, the
                                        // first 8 buttons in a column are bound to
                                        // MixMatrix[8..15, column] and shown. Any further buttons
                                        // are hidden.
                                        if (curRow <= btn.EndIndex - btn.StartIndex)
                                        {
                                            var binding = new Binding()
                                            {
                                                Source = Matrix.MixMatrix[curRow + btn.StartIndex, item.OutIndex],
                                                Path = new PropertyPath("NotifyValue.Value"),
                                                Mode = BindingMode.TwoWay,
                                                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                            };

                                            BindingOperations.SetBinding(item, ToggleButton.IsCheckedProperty, binding);

                                            var inputGainBind = new Binding()
                                            {
                                                Source = Matrix.InputGain[curRow + btn.StartIndex, item.OutIndex],
                                                Path = new PropertyPath("NotifyValue.Value"),
                                                Mode = BindingMode.TwoWay,
                                                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                            };

                                            BindingOperations.SetBinding(item, EditCornerToggleButton.TextProperty, inputGainBind);

                                            item.Visibility = Visibility.Visible;
                                        }
                                        else
                                        {
                                            item.Visibility = Visibility.Hidden;
                                        }

                                        // InIndex is rewritten even for hidden buttons, so they
                                        // continue at 16, 17 and so on. The order by InIndex stays
                                        // the same for the next page change.
                                        item.InIndex = curRow + btn.StartIndex;

                                        curRow++;
                                    }
                                }
                                break;

                            case Enum_InputType.OUTPUT:
                                // OUTPUT paging is the same with the axes swapped. Each input row
                                // is taken, its buttons are ordered by OutIndex, and they are
                                // given columns StartIndex through EndIndex.
                                var inIndexMin = toggeleBtns.Min(c => c.InIndex);
                                var inIndexMax = toggeleBtns.Max(c => c.InIndex);

                                for (int j = inIndexMin; j <= inIndexMax; j++)
                                {
                                    var ctr = toggeleBtns.Where(c => c.InIndex == j).ToList().OrderBy(k => k.OutIndex).ToList();

                                    var curColumn = 0;
                                    foreach (var item in ctr)
                                    {
                                        if (curColumn <= btn.EndIndex - btn.StartIndex)
                                        {
                                            var binding = new Binding()
                                            {
                                                Source = Matrix.MixMatrix[item.InIndex, curColumn + btn.StartIndex],
                                                Path = new PropertyPath("NotifyValue.Value"),
                                                Mode = BindingMode.TwoWay,
                                                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                            };

                                            BindingOperations.SetBinding(item, ToggleButton.IsCheckedProperty, binding);

                                            var inputGainBind = new Binding()
                                            {
                                                Source = Matrix.InputGain[item.InIndex, curColumn + btn.StartIndex],
                                                Path = new PropertyPath("NotifyValue.Value"),
                                                Mode = BindingMode.TwoWay,
                                                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                            };

                                            BindingOperations.SetBinding(item, EditCornerToggleButton.TextProperty, inputGainBind);

                                            item.Visibility = Visibility.Visible;
                                        }
                                        else
                                        {
                                            item.Visibility = Visibility.Hidden;
                                        }

                                        // This is the same as in INPUT mode. Hidden buttons also
                                        // get numbers past EndIndex, so the column order survives
                                        // later page changes.
                                        item.OutIndex = curColumn + btn.StartIndex;

                                        curColumn++;
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }

                    toggeleBtns = parent.Drawing.Figures.Where(c => c is UsCtrlContainer
                    && (c as UsCtrlContainer).Content is EditCornerToggleButton
                     && (c as UsCtrlContainer).UsType == Enum_UsType.MixerMuteButton
                     && ((c as UsCtrlContainer).Content as EditCornerToggleButton).ModuelID == btn.ModuelID)
                        .Select(m => (m as UsCtrlContainer).Content)
                        .OfType<EditCornerToggleButton>().ToList();
                    if (toggeleBtns != null && toggeleBtns.Count > 0)
                    {
                        switch (btn.InputType)
                        {
                            case Enum_InputType.INPUT:
                                // Mute buttons form a single strip, not a grid. Those with a
                                // negative InIndex are left out. The rest are numbered in order
                                // from StartIndex and bound to InputMute.
                                var toggeleBtns1 = toggeleBtns.Where(c => c.InIndex >= 0).ToList().OrderBy(k => k.InIndex).ToList();

                                var curRow = 0;
                                foreach (var item in toggeleBtns1)
                                {
                                    if (curRow <= btn.EndIndex - btn.StartIndex)
                                    {
                                        var binding = new Binding()
                                        {
                                            Source = Matrix.InputMute[curRow + btn.StartIndex],
                                            Path = new PropertyPath("NotifyValue.Value"),
                                            Mode = BindingMode.TwoWay,
                                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                        };

                                        BindingOperations.SetBinding(item, ToggleButton.IsCheckedProperty, binding);

                                        item.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        item.Visibility = Visibility.Hidden;
                                    }

                                    item.InIndex = curRow + btn.StartIndex;

                                    curRow++;
                                }
                                break;

                            case Enum_InputType.OUTPUT:
                                // On the output side, mute buttons with a negative OutIndex are
                                // left out. The rest are bound to OutputMute in OutIndex order.
                                var toggeleBtns2 = toggeleBtns.Where(c => c.OutIndex >= 0).ToList().OrderBy(k => k.OutIndex).ToList();

                                var curColumn = 0;
                                foreach (var item in toggeleBtns2)
                                {
                                    if (curColumn <= btn.EndIndex - btn.StartIndex)
                                    {
                                        var binding = new Binding()
                                        {
                                            Source = Matrix.OutputMute[curColumn + btn.StartIndex],
                                            Path = new PropertyPath("NotifyValue.Value"),
                                            Mode = BindingMode.TwoWay,
                                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                        };

                                        BindingOperations.SetBinding(item, ToggleButton.IsCheckedProperty, binding);

                                        item.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        item.Visibility = Visibility.Hidden;
                                    }

                                    item.OutIndex = curColumn + btn.StartIndex;

                                    curColumn++;
                                }

                                break;
                            default:
                                break;
                        }
                    }

                    UpdatePageLabels(parent, btn);
                }
            }
            else if (btn.DataContext is Router)
            {
                // Router paging only re-binds the MixMatrix cells. There is no input gain text and
                // no mute strip, unlike the MainMixer branch.
                var Matrix = btn.DataContext as Router;

                if (parent != null)
                {
                    var toggeleBtns = parent.Drawing.Figures.Where(c => c is UsCtrlContainer
                    && (c as UsCtrlContainer).Content is EditCornerToggleButton
                     && (c as UsCtrlContainer).UsType == Enum_UsType.MixerButton
                     && ((c as UsCtrlContainer).Content as EditCornerToggleButton).ModuelID == btn.ModuelID)
                        .Select(m => (m as UsCtrlContainer).Content)
                        .OfType<EditCornerToggleButton>().ToList();

                    if (toggeleBtns != null && toggeleBtns.Count > 0)
                    {
                        switch (btn.InputType)
                        {
                            case Enum_InputType.INPUT:
                                var outIndexMin = toggeleBtns.Min(c => c.OutIndex);
                                var outIndexMax = toggeleBtns.Max(c => c.OutIndex);

                                for (int j = outIndexMin; j <= outIndexMax; j++)
                                {
                                    var ctr = toggeleBtns.Where(c => c.OutIndex == j).ToList().OrderBy(k => k.InIndex).ToList();

                                    var curRow = 0;
                                    foreach (var item in ctr)
                                    {
                                        if (curRow <= btn.EndIndex - btn.StartIndex)
                                        {
                                            var binding = new Binding()
                                            {
                                                Source = Matrix.MixMatrix[curRow + btn.StartIndex, item.OutIndex],
                                                Path = new PropertyPath("NotifyValue.Value"),
                                                Mode = BindingMode.TwoWay,
                                                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                            };

                                            BindingOperations.SetBinding(item, ToggleButton.IsCheckedProperty, binding);

                                            item.Visibility = Visibility.Visible;
                                        }
                                        else
                                        {
                                            item.Visibility = Visibility.Hidden;
                                        }

                                        item.InIndex = curRow + btn.StartIndex;

                                        curRow++;
                                    }
                                }
                                break;

                            case Enum_InputType.OUTPUT:
                                var inIndexMin = toggeleBtns.Min(c => c.InIndex);
                                var inIndexMax = toggeleBtns.Max(c => c.InIndex);

                                for (int j = inIndexMin; j <= inIndexMax; j++)
                                {
                                    var ctr = toggeleBtns.Where(c => c.InIndex == j).ToList().OrderBy(k => k.OutIndex).ToList();

                                    var curColumn = 0;
                                    foreach (var item in ctr)
                                    {
                                        if (curColumn <= btn.EndIndex - btn.StartIndex)
                                        {
                                            var binding = new Binding()
                                            {
                                                Source = Matrix.MixMatrix[item.InIndex, curColumn + btn.StartIndex],
                                                Path = new PropertyPath("NotifyValue.Value"),
                                                Mode = BindingMode.TwoWay,
                                                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                            };

                                            BindingOperations.SetBinding(item, ToggleButton.IsCheckedProperty, binding);

                                            item.Visibility = Visibility.Visible;
                                        }
                                        else
                                        {
                                            item.Visibility = Visibility.Hidden;
                                        }

                                        item.OutIndex = curColumn + btn.StartIndex;

                                        curColumn++;
                                    }
                                }
                                break;

                            default:
                                break;
                        }
                    }

                    UpdatePageLabels(parent, btn);
                }
            }
        }

        /// <summary>
        /// 分页后更新标签
        /// </summary>
        private void UpdatePageLabels(DrawingControl parent, RoutePageButton btn)
        {
            // Labels are matched by module ID and Label type, the same way the buttons are. Ones
            // with a negative index on the paged axis are left alone.
            var text = parent.Drawing.Figures.Where(c => c is UsCtrlContainer
            && (c as UsCtrlContainer).Content is LabelExt
             && (c as UsCtrlContainer).UsType == Enum_UsType.Label
             && ((c as UsCtrlContainer).Content as LabelExt).ModuelID == btn.ModuelID)
                .Select(m => (m as UsCtrlContainer).Content)
                .OfType<LabelExt>().ToList();
            if (text != null && text.Count > 0)
            {
                switch (btn.InputType)
                {
                    case Enum_InputType.INPUT:
                        var text1 = text.Where(c => c.InIndex >= 0).ToList().OrderBy(k => k.InIndex).ToList();

                        var curRow = 0;
                        foreach (var item in text1)
                        {
                            // The index is set before the visibility check, so hidden labels also
                            // move past EndIndex and keep their order.
                            item.InIndex = curRow + btn.StartIndex;

                            if (curRow <= btn.EndIndex - btn.StartIndex)
                            {
                                // The label text is 1-based. InIndex 8 is shown as "Input 9".
                                item.Text = "Input " + (item.InIndex + 1).ToString();
                                item.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                item.Visibility = Visibility.Hidden;
                            }

                            curRow++;
                        }
                        break;

                    case Enum_InputType.OUTPUT:
                        var text2 = text.Where(c => c.OutIndex >= 0).ToList().OrderBy(k => k.OutIndex).ToList();
                        var curColumn = 0;

                        foreach (var item in text2)
                        {
                            item.OutIndex = curColumn + btn.StartIndex;

                            if (curColumn <= btn.EndIndex - btn.StartIndex)
                            {
                                item.Text = "Output " + (item.OutIndex + 1).ToString();
                                item.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                item.Visibility = Visibility.Hidden;
                            }

                            curColumn++;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 鼠标移动时
        /// </summary>
        public override void MouseMove(object sender, MouseEventArgs e)
        {
            if (_lstRect != null && _lstRect.Count > 0)
            {
                Point ptCurr = Coordinates(e);

                // This is the movement since the last applied position. _ptMouseDown is moved
                // forward below only by what was actually applied.
                Point pt = ptCurr.Minus(_ptMouseDown);
                // Once a snapped axis has drifted more than 5 units from where it snapped, the
                // snap is released. Because a locked axis adds 0 to _ptMouseDown, the drift builds
                // up. Moves of 2 and then 4 units reach 6 and free the axis.
                if (Math.Abs(pt.X) > 5)
                {
                    curHIsEquel = false;
                }
                if (Math.Abs(pt.Y) > 5)
                {
                    curVIsEquel = false;
                }
                // This finds the correction needed to bring the previews onto a nearby guide, and
                // fills lstPt with the guide lines to draw. A zero component means there is no
                // guide on that axis.
                var checkPos = Utilities.CheckAlignLine(_lstRect, Drawing, ref lstPt);

                if (curHIsEquel)
                {
                    pt.X = 0;
                }
                else
                {
                    // When a guide is in reach, the pointer delta is replaced by the snap
                    // correction, and the axis stays locked until the dead zone is left.
                    if (checkPos.X != 0)
                    {
                        pt = new Point(checkPos.X, pt.Y);
                        curHIsEquel = true;
                    }
                }

                if (curVIsEquel)
                {
                    pt.Y = 0;
                }
                else
                {
                    if (checkPos.Y != 0)
                    {
                        pt = new Point(pt.X, checkPos.Y);
                        curVIsEquel = true;
                    }
                }

                foreach (Rectangle rect in _lstRect)
                {
                    var left = Canvas.GetLeft(rect);
                    var top = Canvas.GetTop(rect);
                    Canvas.SetLeft(rect, left + pt.X);
                    Canvas.SetTop(rect, top + pt.Y);
                }

                _ptMouseDown.X += pt.X;
                _ptMouseDown.Y += pt.Y;

                // This draws the current guides. MouseUp and Stopping clear them by passing null.
                Drawing.InvalidRender(lstPt.ToList());
            }
        }

        /// <summary>
        /// 停止时
        /// </summary>
        public override void Stopping()
        {
            try
            {
                // When the behavior stops without a click, this removes any previews still on the
                // canvas. Setting _lstRect to null turns off MouseMove and MouseUp until the next
                // Started.
                if (_lstRect != null)
                {
                    foreach (var rect in _lstRect)
                    {
                        this.ParentCanvas.Children.Remove(rect);
                    }
                    _lstRect.Clear();
                    _lstRect = null;
                }
            }
            catch { }
            finally
            {
                if (Drawing != null)
                {
                    Drawing.InvalidRender(null);
                }
                // The default editing behavior comes back however stopping goes, and the guides
                // and snap state are reset as well.
                CommonData.SetUserEditDefaultBehavior(Drawing);
                lstPt = new Point[2][];
                curHIsEquel = false;
                curVIsEquel = false;
            }
        }
        #endregion

        public PreviewPaste()
        {
            curHIsEquel = false;
            curVIsEquel = false;
            lstPt = new Point[2][];
        }
    }
}
