// Stands in for OxyPlot.Wpf's PlotView (only what lantetra uses: Model, XAML use as
// <oxy:PlotView/>, drawing the model, and mouse down/move/up handed to the model).
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]

namespace OxyPlot.Wpf
{
    public class PlotView : FrameworkElement, IPlotView
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
            "Model", typeof(PlotModel), typeof(PlotView), new PropertyMetadata(null, onModelChanged));

        private bool _updateData = true;

        public PlotModel Model
        {
            get { return (PlotModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        public PlotModel ActualModel { get { return Model; } }

        Model IView.ActualModel { get { return Model; } }

        /// <summary>
        /// Gives null here, so no controller is offered; OxyPlot.Wpf's view falls back to a default
        /// PlotController instead.
        /// </summary>
        public IController ActualController { get { return null; } }

        public OxyRect ClientArea { get { return new OxyRect(0, 0, ActualWidth, ActualHeight); } }

        private static void onModelChanged(DependencyObject pSender, DependencyPropertyChangedEventArgs e)
        {
            PlotView view = (PlotView)pSender;
            if (e.OldValue != null)
            {
                ((IPlotModel)e.OldValue).AttachPlotView(null);
            }
            if (e.NewValue != null)
            {
                ((IPlotModel)e.NewValue).AttachPlotView(view);
            }
            view.InvalidatePlot(true);
        }

        /// <summary>
        /// May be called from any thread (the model calls it from InvalidatePlot).
        /// </summary>
        public void InvalidatePlot(bool updateData = true)
        {
            _updateData |= updateData;
            Dispatcher.BeginInvoke(new System.Action(InvalidateVisual));
        }

        /// <summary>
        /// Without a given height (e.g. in a vertical StackPanel) the plot takes 300 px.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            return new Size(double.IsInfinity(availableSize.Width) ? 400 : availableSize.Width,
                            double.IsInfinity(availableSize.Height) ? 300 : availableSize.Height);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // A transparent background makes the whole area take mouse input.
            drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(0, 0, ActualWidth, ActualHeight));
            PlotModel model = Model;
            if (model == null || ActualWidth <= 0 || ActualHeight <= 0)
            {
                return;
            }
            lock (model.SyncRoot)
            {
                ((IPlotModel)model).Update(_updateData);
                _updateData = false;
                ((IPlotModel)model).Render(new WpfRenderContext(drawingContext, this), ActualWidth, ActualHeight);
            }
        }

        /// <summary>
        /// Mouse events go straight to the model's handlers here, and the view takes no keyboard
        /// focus; OxyPlot.Wpf's view focuses itself and hands the events to its controller.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if (Model != null)
            {
                CaptureMouse();
                OxyMouseDownEventArgs args = new OxyMouseDownEventArgs()
                {
                    ChangedButton = convertButton(e.ChangedButton),
                    ClickCount = e.ClickCount,
                    Position = position(e),
                    ModifierKeys = modifierKeys()
                };
                Model.HandleMouseDown(this, args);
                e.Handled = args.Handled;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (Model != null)
            {
                OxyMouseEventArgs args = new OxyMouseEventArgs() { Position = position(e), ModifierKeys = modifierKeys() };
                Model.HandleMouseMove(this, args);
                e.Handled = args.Handled;
            }
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            ReleaseMouseCapture();
            if (Model != null)
            {
                OxyMouseEventArgs args = new OxyMouseEventArgs() { Position = position(e), ModifierKeys = modifierKeys() };
                Model.HandleMouseUp(this, args);
                e.Handled = args.Handled;
            }
        }

        private ScreenPoint position(MouseEventArgs e)
        {
            Point p = e.GetPosition(this);
            return new ScreenPoint(p.X, p.Y);
        }

        private static OxyModifierKeys modifierKeys()
        {
            OxyModifierKeys keys = OxyModifierKeys.None;
            if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0) keys |= OxyModifierKeys.Shift;
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0) keys |= OxyModifierKeys.Control;
            if ((Keyboard.Modifiers & ModifierKeys.Alt) != 0) keys |= OxyModifierKeys.Alt;
            return keys;
        }

        private static OxyMouseButton convertButton(MouseButton pButton)
        {
            switch (pButton)
            {
                case MouseButton.Left: return OxyMouseButton.Left;
                case MouseButton.Middle: return OxyMouseButton.Middle;
                case MouseButton.Right: return OxyMouseButton.Right;
                default: return OxyMouseButton.None;
            }
        }

        // No tracker, zoom rectangle, cursor change or clipboard in this stand-in.
        public void HideTracker() { }
        public void ShowTracker(TrackerHitResult trackerHitResult) { }
        public void HideZoomRectangle() { }
        public void ShowZoomRectangle(OxyRect rectangle) { }
        public void SetCursorType(CursorType cursorType) { }
        public void SetClipboardText(string text) { }
    }
}
