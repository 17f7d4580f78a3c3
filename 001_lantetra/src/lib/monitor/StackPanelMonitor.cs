/*
 * Binds an ECG monitor to a WPF StackPanel that shows its current value, after a transformer
 * chosen by id has been applied to the raw value. A three-state switch (disabled, enabled, paused)
 * decides how thUpdate colors and fills the panel. update queues the redraw on the panel's
 * dispatcher, so callers on other threads can use it. A monitor whose type and bank location match
 * an entry in a fixed table gets that entry's observed value inserted into its displayed name.
 * Child 0 of the panel must be a TextBlock; when an observer matches, child 1 must be a StackPanel
 * whose first child is a TextBlock.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using lantetra.lib.enums;
using lantetra.lib.factory;
using lantetra.lib.interfaces;

namespace lantetra.lib.monitor
{
    public class StackPanelMonitor : EcgMonitor
    {
        #region fields
        /// <summary>
        /// A fixed table created for each instance. getObserverMonitor matches its entries on all
        /// four of type, bank, offset and length. ObservedValue stays 0 until some caller sets it.
        /// </summary>
        private List<ObserverMonitor> _observerMonitors   = new List<ObserverMonitor>
        {
            new ObserverMonitor( EcgType.B, 2, 36, 4, 2, 35, 1 ),
            new ObserverMonitor( EcgType.B, 2, 41, 4, 2, 40, 1 ),
            new ObserverMonitor( EcgType.B, 2, 46, 4, 2, 45, 1 ),
            new ObserverMonitor( EcgType.F, 2, 36, 4, 2, 35, 1 ),
            new ObserverMonitor( EcgType.F, 2, 41, 4, 2, 40, 1 ),
            new ObserverMonitor( EcgType.F, 2, 46, 4, 2, 45, 1 )
        };

        /// <summary>
        /// This text inside Name is replaced by the observed value when the panel is redrawn.
        /// </summary>
        private const string          REPLACE_BY_OBSERVED_VALUE_PATTERN = "[?]";
        private StackPanel            _stackPanel                       = null;
        /// <summary>
        /// Foreground colors for the value text in the enabled, paused and disabled states.
        /// </summary>
        private Color                 COLOR_MONITOR_ACTIVE              = Color.FromArgb( 0xFF, 0x8C, 0xC6, 0x3F );
        private Color                 COLOR_MONITOR_PAUSE               = Color.FromArgb( 0xFF, 0xFF, 0xFF, 0xFF );
        private Color                 COLOR_MONITOR_INACTIVE            = Color.FromArgb( 0xFF, 0x7F, 0x7F, 0x7F );
        private ITransformator        _transformer                      = null;
        /// <summary>
        /// Always overwritten by the constructor, which sets either PAUSED or DISABLED.
        /// </summary>
        private EMonitorState         _monitorState                     = EMonitorState.ENABLED;
        private double                _value                            = 0;
        /// <summary>
        /// Once set it stays set: after one non-whole value has been shown, every later value is
        /// shown with one decimal, including whole ones.
        /// </summary>
        private bool                  _isFloatingPointNumber            = false;
        #endregion

        #region constructor
        public StackPanelMonitor( StackPanel pStackPanel, uint pId, string pName, string pUnit, byte pMemoryBankNumber, byte pMemoryBankDataOffset, byte pMemoryBankDataLength, bool pEnabled, uint pTransformerId, EcgType pEcgType )
        : base( pId, pName, pUnit, pMemoryBankNumber, pMemoryBankDataOffset, pMemoryBankDataLength, pEnabled, pTransformerId, pEcgType )
        {
            _stackPanel = pStackPanel;
            // getValue calls this transformer on every read, so the factory must return a non-null
            // object for the given id.
            _transformer= TransformatorFactory.produceTransformator( pTransformerId );
            // An enabled monitor starts paused, not enabled, and shows no values until proceed()
            // is called. A disabled monitor stays disabled.
            if ( pEnabled )
            {
                pause();
            }
            else
            {
                disable();
            }
        }
        #endregion

        #region methods
        public bool isEnabled()
        {
            return EMonitorState.ENABLED == _monitorState;
        }

        public void disable()
        {
            _monitorState = EMonitorState.DISABLED;
        }

        public void enable()
        {
            _monitorState = EMonitorState.ENABLED;
        }

        public void pause()
        {
            _monitorState = EMonitorState.PAUSED;
        }

        /// <summary>
        /// Moves only from paused to enabled; a disabled monitor is left unchanged.
        /// </summary>
        public void proceed()
        {
            if ( isPaused() )
            {
                enable();
            }
        }

        public bool isPaused()
        {
            return EMonitorState.PAUSED == _monitorState;
        }

        /// <summary>
        /// The transform runs on a local copy, so _value keeps the raw reading that getRawValue
        /// returns.
        /// </summary>
        public double getValue()
        {
            double returnValue = _value;
            _transformer.transform( ref returnValue );
            return returnValue;
        }

        public double getRawValue()
        {
            return _value;
        }

        public void setValue( double pValue )
        {
            _value = pValue;
        }

        public string getDisplayValue()
        {
            double returnValue = this.getValue();
            string strValue    = "0";

            // 12.0 % 1 is 0, so 12.0 shows as "12". 12.34 sets the flag and shows as "12.3"
            // through the "0.0" format, and a later 13 then shows as "13.0".
            if ( 0 == ( returnValue % 1 ) )
            {
                // Do nothing
            }
            else
            {
                _isFloatingPointNumber = true;
            }

            if ( ! _isFloatingPointNumber )
            {
                strValue = returnValue.ToString( );
            }
            else
            {
                strValue = returnValue.ToString( "0.0" );
            }

            return strValue;
        }

        public StackPanel Monitor 
        { 
            get { return _stackPanel; } 
        }

        public void update()
        {
            // BeginInvoke queues thUpdate on the UI thread and returns before the redraw happens.
            // The method group is cast to the private delegate type because BeginInvoke takes a
            // Delegate.
            _stackPanel.Dispatcher.BeginInvoke( ( dispatcherCallback ) thUpdate );
        }

        /// <summary>
        /// Returns null when no table entry matches all four fields.
        /// </summary>
        public ObserverMonitor getObserverMonitor()
        {
            ObserverMonitor observerMonitor = _observerMonitors.Find( x => x.MemoryBankNumber     == MemoryBankNumber
                                                                        && x.MemoryBankDataLength == MemoryBankDataLength
                                                                        && x.MemoryBankDataOffset == MemoryBankDataOffset
                                                                        && x.EcgType              == EcgType );

            return observerMonitor;
        }


        #endregion

        #region helper methods
        /// <summary>
        /// When enabled, it renames through the observer, applies the active color and writes the
        /// display value. When paused or disabled, only the color changes and the last shown text
        /// stays.
        /// </summary>
        protected virtual void thUpdate()
        {
            if ( isEnabled() )
            {
                ObserverMonitor observerMonitor = getObserverMonitor();
                if ( null != observerMonitor )
                {
                    TextBlock name        = ( _stackPanel.Children[ 1 ] as StackPanel ).Children[ 0 ] as TextBlock;
                    // Replaces in Name on every redraw, so Name itself keeps the placeholder and
                    // each redraw starts again from it.
                    name.Text             = Name.Replace( REPLACE_BY_OBSERVED_VALUE_PATTERN, observerMonitor.ObservedValue.ToString() );
                }

                ( _stackPanel.Children[ 0 ] as TextBlock ).Foreground = new SolidColorBrush( COLOR_MONITOR_ACTIVE );
                ( _stackPanel.Children[ 0 ] as TextBlock ).Text = getDisplayValue();
            }
            else if ( isPaused() )
            {
                ( _stackPanel.Children[ 0 ] as TextBlock ).Foreground = new SolidColorBrush( COLOR_MONITOR_PAUSE );
            }
            else
            {
                ( _stackPanel.Children[ 0 ] as TextBlock ).Foreground = new SolidColorBrush( COLOR_MONITOR_INACTIVE );
            }
        }
        #endregion

        #region property methods
        /// <summary>
        /// The six location values are fixed at construction; only ObservedValue can change
        /// afterwards.
        /// </summary>
        public class ObserverMonitor
        {
            private EcgType _ecgType;
            private byte    _memoryBankNumber,            _memoryBankDataOffset ,             _memoryBankDataLength;
            private byte    _memoryBankNumberToObserve,    _memoryBankDataOffsetToObserve,     _memoryBankDataLengthToObserve;
            private double  _observedValue = 0;

            public ObserverMonitor( EcgType pEcgType,
                                    byte pMemoryBankNumber, byte pMemoryBankDataOffset, byte pMemoryBankDataLength,
                                    byte pMemoryBankNumberToObserve, byte pMemoryBankDataOffsetToObserve, byte pMemoryBankDataLengthToObserve )
            {
               _ecgType                      = pEcgType;
               _memoryBankNumber             = pMemoryBankNumber;
               _memoryBankDataOffset         = pMemoryBankDataOffset;
               _memoryBankDataLength         = pMemoryBankDataLength;
               _memoryBankNumberToObserve    = pMemoryBankNumberToObserve;
               _memoryBankDataOffsetToObserve= pMemoryBankDataOffsetToObserve;
               _memoryBankDataLengthToObserve= pMemoryBankDataLengthToObserve;
            }

            public EcgType EcgType
            {
                get { return _ecgType; }
            }

            public byte MemoryBankNumber
            {
                get { return _memoryBankNumber; }
            }

            public byte MemoryBankDataOffset
            {
                get { return _memoryBankDataOffset; }
            }

            public byte MemoryBankDataLength
            {
                get { return _memoryBankDataLength; }
            }

            public byte MemoryBankNumberToObserve
            {
                get { return _memoryBankNumberToObserve; }
            }

            public byte MemoryBankDataOffsetToObserve
            {
                get { return _memoryBankDataOffsetToObserve; }
            }

            public byte MemoryBankDataLengthToObserve
            {
                get { return _memoryBankDataLengthToObserve; }
            }

            public double ObservedValue
            {
                get { return _observedValue; }
                set { _observedValue = value; }
            }

        }

        /// <summary>
        /// Only PAUSED lets proceed() move a monitor to ENABLED.
        /// </summary>
        private enum EMonitorState
        { 
            DISABLED,
            ENABLED,
            PAUSED
        }
        #endregion property methods
        #region delegates
        /// <summary>
        /// Parameterless callback type used to hand thUpdate to the dispatcher.
        /// </summary>
        private delegate void dispatcherCallback();
        #endregion //delegates
    }//class StackPanelMonitor
}//namespace lantetra.lib.monitor
