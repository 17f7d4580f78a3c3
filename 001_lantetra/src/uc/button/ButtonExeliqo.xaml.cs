/*
 * Abstract WPF user control shared by the app's icon buttons, which draw an icon as vector paths
 * on Canvas_Button beside a text label. The constructor sets the control as its own data context
 * and then calls the virtual init, so subclass overrides must assign brushes and _viewport before
 * calling base.init. The control's Background, the inner button's Foreground and the Fill of each
 * path added with addPath are bound to ColorBackground and ColorCurrent, so setting those
 * properties recolors the whole button. Hover, the notify and lock methods and on/off switching
 * change those two properties, gated by _isOn and _buttonStateLocked.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using lantetra.lib.interfaces;
using lantetra.Properties;
using System.Windows.Media;
using System.Windows.Shapes;

namespace lantetra.uc.button
{
    /// <summary>
    /// Interaktionslogik für ButtonExeliqo.xaml
    /// </summary>
    public abstract partial class ButtonExeliqo : UserControl, INotifyPropertyChanged, ISwitch, ISprachUmschaltungDeutsch, ISprachUmschaltungEnglish
    {
        /// <summary>
        /// Shared application settings; the brush fields below read their ARGB channels from it
        /// when each instance is created.
        /// </summary>
        protected static Settings _settings = Settings.Default;

        /// <summary>
        /// While false, the ColorBackground and ColorCurrent setters drop new values, and clicks,
        /// hover and the notify methods do nothing.
        /// </summary>
        protected bool _isOn = true;

        /// <summary>
        /// Applied to Button_VisualBrush in init; subclasses replace it in their init override
        /// before calling base.init.
        /// </summary>
        protected Rect _viewport = new Rect(-0.32, 0.0, 1.0, 1.0);

        protected SolidColorBrush _colorInactive = new SolidColorBrush(Color.FromArgb(_settings.ColorInactive.A, _settings.ColorInactive.R, _settings.ColorInactive.G, _settings.ColorInactive.B));
        protected SolidColorBrush _colorActive = new SolidColorBrush(Color.FromArgb(_settings.ColorActive.A, _settings.ColorActive.R, _settings.ColorActive.G, _settings.ColorActive.B));
        protected SolidColorBrush _colorBackgroundOff = new SolidColorBrush(Color.FromArgb(_settings.ColorDarkGray.A, _settings.ColorDarkGray.R, _settings.ColorDarkGray.G, _settings.ColorDarkGray.B));

        /// <summary>
        /// Current foreground and background; null until init copies the inactive and normal
        /// brushes into them.
        /// </summary>
        protected SolidColorBrush _colorCurrent = null;
        protected SolidColorBrush _colorBackgroundCurrent = null;

        /// <summary>
        /// Normal and hover backgrounds both start from ColorInactiveDark, so in the base class
        /// hovering changes only the foreground unless a subclass sets _colorBackgroundActive
        /// differently.
        /// </summary>
        protected SolidColorBrush _colorBackground = new SolidColorBrush(Color.FromArgb(_settings.ColorInactiveDark.A, _settings.ColorInactiveDark.R, _settings.ColorInactiveDark.G, _settings.ColorInactiveDark.B));
        protected SolidColorBrush _colorBackgroundActive = new SolidColorBrush(Color.FromArgb(_settings.ColorInactiveDark.A, _settings.ColorInactiveDark.R, _settings.ColorInactiveDark.G, _settings.ColorInactiveDark.B));

        /// <summary>
        /// Set by the notify and lock methods to freeze the current colors; the hover handlers skip
        /// recoloring while it is true.
        /// </summary>
        protected bool _buttonStateLocked = false;
        
        public delegate void ButtonExeliqoClickEventHandler(Object sender, EventArgs e);

        /// <summary>
        /// Holds a single handler: assigning another replaces it, and while it is null clicks are
        /// ignored.
        /// </summary>
        private ButtonExeliqoClickEventHandler _clickEventHandler = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="ButtonExeliqo" /> class.
        /// </summary>
        public ButtonExeliqo()
        {
            InitializeComponent();

            TextBlock_ButtonName.Text = "Unknown Button";

            // Bindings without an explicit source therefore resolve against this control's own
            // properties.
            this.DataContext = this;

            // A subclass override runs here, before that subclass's constructor body, which is why
            // subclasses set their label text in the constructor after this point.
            init();
        }

        protected virtual void init()
        {
            // Seeds the current brushes from fields that an override may already have replaced, so
            // subclass colors take effect.
            _colorCurrent = _colorInactive;
            _colorBackgroundCurrent = _colorBackground;

            Button_VisualBrush.Viewport = _viewport;

            // OnPropertyChanged("ColorBackground") drives every later background change through
            // this binding.
            this.SetBinding(BackgroundProperty, new Binding("ColorBackground") { Source = this });

            Button_Exeliqo.SetBinding(ForegroundProperty, new Binding("ColorCurrent") { Source = this });
        }

        public void SprachUmschaltungDeutsch()
        {
            // Replaces the inner button's tooltip with a fixed string; this is separate from the
            // control-level tooltip that setTooltip sets.
            Button_Exeliqo.ToolTip = "halo deutsch";
        }

        public void SprachUmschaltungEnglish()
        {
            Button_Exeliqo.ToolTip = "halo englis";
        }

        public void setText(string pText)
        {
            TextBlock_ButtonName.Text = pText;
        }

        public void setMargin(Thickness pMargin)
        {
            this.Margin = pMargin;
        }

        public SolidColorBrush ColorBackground
        {

            set
            {
                // This setter does nothing while the button is off, which is why off() assigns its
                // colors before clearing _isOn.
                if (_isOn == true)
                {
                    _colorBackgroundCurrent = value;
                    OnPropertyChanged("ColorBackground");
                }
                else { } //ignore set
            }

            get
            {
                return _colorBackgroundCurrent;
            }
        }

        public void removeTooltip()
        {
            setTooltip(string.Empty);
        }
        /// <summary>
        /// A new ToolTip is built on each call. Only the exact empty string collapses it; any other
        /// value, null included, becomes visible content.
        /// </summary>
        public void setTooltip(string pTooltip)
        {
            ToolTip lTooltip = new ToolTip();

            if (pTooltip == string.Empty)
            {
                lTooltip.Visibility = Visibility.Collapsed;
            }
            else
            {
                lTooltip.Content = pTooltip;
                lTooltip.Visibility = Visibility.Visible;
            }

            this.ToolTip = lTooltip;
        }

        public SolidColorBrush ColorCurrent
        {
            set
            {
                if (_isOn == true)
                {
                    _colorCurrent = value;
                    OnPropertyChanged("ColorCurrent");
                }
                else { } //ignore set
            }

            get
            {
                return _colorCurrent;
            }
        }

        /// <summary>
        /// The setter raises no change notification; a new brush shows only when hover or a notify
        /// call next assigns it to ColorCurrent.
        /// </summary>
        public SolidColorBrush ColorActive
        {
            set
            {
                _colorActive = value;
            }
            get
            {
                return _colorActive;
            }
        }


        public SolidColorBrush ColorInactive
        {
            get
            {
                return _colorInactive;
            }
        }

        /// <summary>
        /// Write-only; it sets the lock flag without the cursor change that lockButtonState makes.
        /// </summary>
        public bool ButtonStateLocked
        {
            set
            {
                _buttonStateLocked = value;
            }
        }

        /// <summary>
        /// Represents the method that will handle the
        /// <see cref="E:PropertyChanged" /> event raised when
        /// a property is changed on a component.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate first means a subscriber removed between the null check and the
            // call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }

        protected void addPath(string pPathData)
        {
            // The binding set next replaces this initial Fill, so the path follows ColorCurrent
            // through hover, lock and off states.
            Path lPath = new Path() { Fill = _colorInactive };
            lPath.SetBinding(Path.FillProperty, new Binding("ColorCurrent") { Source = this });
            // Geometry.Parse reads WPF path markup, where the leading F1 in callers' strings
            // selects the nonzero fill rule; invalid markup throws here, during construction.
            lPath.Data = Geometry.Parse(pPathData);
            Canvas_Button.Children.Add(lPath);
        }

        protected void addColoredPath(string pPathData, Brush pBrush)
        {
            // Unlike addPath, the fill stays fixed at pBrush and ignores hover and on/off color
            // changes.
            Path lPath = new Path() { Fill = pBrush };
            lPath.Data = Geometry.Parse(pPathData);
            Canvas_Button.Children.Add(lPath);
        }

        /// <summary>
        /// Handles the MouseEnter event of the Button_Exeliqo control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void Button_Exeliqo_MouseEnter(object sender, EventArgs e)
        {
            // Recolors only when on and unlocked, so a locked button keeps its active look after
            // the pointer leaves.
            if (_isOn == true && _buttonStateLocked == false)
            {
                ColorCurrent = _colorActive;
                ColorBackground = _colorBackgroundActive;
            }
            else { } //ignore click
        }

        /// <summary>
        /// Handles the MouseLeave event of the Button_Exeliqo control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void Button_Exeliqo_MouseLeave(object sender, EventArgs e)
        {
            if (_isOn == true && _buttonStateLocked == false)
            {
                ColorCurrent = _colorInactive;
                ColorBackground = _colorBackground;
            }
            else { } //ignore click
        }

        /// <summary>
        /// Notifies the button click event handled.
        /// </summary>
        public virtual void notifyButtonClickEventHandled()
        {
            // Marks the click as finished: keeps the active foreground, locks the state so mouse
            // leave does not revert it, and replaces the Wait cursor set by the click handler with
            // Hand.
            if (_isOn == true)
            {
                ColorCurrent = _colorActive;
                _buttonStateLocked = true;
                Button_Exeliqo.Cursor = System.Windows.Input.Cursors.Hand;
            }
            else { } //ignore click
        }

        /// <summary>
        /// Notifies the button click event running.
        /// </summary>
        public virtual void notifyButtonClickEventRunning()
        {
            // Same as the handled case, except that it leaves the Wait cursor in place while work
            // is still running.
            if (_isOn == true)
            {
                ColorCurrent = _colorActive;
                _buttonStateLocked = true;
                Button_Exeliqo.Cursor = System.Windows.Input.Cursors.Wait;
            }
            else { } //ignore click
        }

        /// <summary>
        /// Locks the button state.
        /// </summary>
        public void lockButtonState()
        {
            // Unlike unlockButtonState, this runs even while off and leaves the colors unchanged.
            _buttonStateLocked = true;
            Button_Exeliqo.Cursor = System.Windows.Input.Cursors.Hand;
        }

        /// <summary>
        /// Unlocks the button state.
        /// </summary>
        public void unlockButtonState()
        {
            // Clears the lock and restores normal colors; while off it does nothing, so the lock
            // stays set.
            if (_isOn == true)
            {
                _buttonStateLocked = false;
                ColorCurrent = _colorInactive;
                ColorBackground = _colorBackground;
                Button_Exeliqo.Cursor = System.Windows.Input.Cursors.Hand;
            }
            else { } //ignore click
        }

        /// <summary>
        /// Assigns the button click event handler.
        /// </summary>
        /// <param name="_pClickEventHandler">The click event handler.</param>
        public void assignButtonClickEventHandler(ButtonExeliqoClickEventHandler _pClickEventHandler)
        {
            _clickEventHandler = _pClickEventHandler;
        }

        /// <summary>
        /// Handles the Click event of the Button_Exeliqo control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        public void Button_Exeliqo_Click(object sender, EventArgs e)
        {
            // The Wait cursor is set before the handler runs; notifyButtonClickEventHandled or
            // unlockButtonState later restores Hand.
            if (_isOn == true && _clickEventHandler != null)
            {
                Button_Exeliqo.Cursor = System.Windows.Input.Cursors.Wait;

                _clickEventHandler(this, e);
            }
            else { } //ignore click
        }

        /// <summary>
        /// Switches this instance on.
        /// </summary>
        public void on()
        {
            // _isOn must become true first, because ColorBackground ignores assignments while off;
            // ColorCurrent needs no reset because off() already left it inactive.
            _isOn = true;
            ColorBackground = _colorBackground;
            Button_Exeliqo.Cursor = System.Windows.Input.Cursors.Hand;
        }

        /// <summary>
        /// Switches this instance off.
        /// </summary>
        public void off()
        {
            // Both color setters run before _isOn is cleared, because after that they would ignore
            // the values.
            ColorBackground = _colorBackgroundOff;
            Button_Exeliqo.Cursor = System.Windows.Input.Cursors.Arrow;
            ColorCurrent = _colorInactive;
            _isOn = false;
        }

        /// <summary>
        /// Toggles this instance.
        /// </summary>
        public void toggle()
        {
            if (_isOn)
                off();
            else
                on();
        }

        public bool isOn()
        {
            return _isOn;
        }
    }
}
