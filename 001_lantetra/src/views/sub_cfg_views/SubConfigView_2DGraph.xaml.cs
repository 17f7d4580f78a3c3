using lantetra.lib.controller;
using lantetra.lib.ecg_setting;
using lantetra.lib.factory;
using lantetra.lib.grid_manager;
using lantetra.lib.interfaces;
using lantetra.lib.transformator;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace lantetra.views.sub_cfg_views
{
    /// <summary>
    /// Zwischenlogik zwischen dem xaml und dem controller. Wird eigesetzt, wenn ein einstellbares graphisch angezeigt werden soll.
    /// </summary>
    public abstract partial class SubConfigView_2DGraph 
            :   UserControl
            ,   IDestructable
            ,   IInitializable
    {

        /// <summary>
        /// Used unchecked by init, refresh and saveSettings, so it must not be null.
        /// </summary>
        protected EcgController _controller = null;                             //Referenz auf den Kommunikationscontroller zur ECG
        /// <summary>
        /// DataPoint.Undefined means no drag is in progress; move events are ignored in that state.
        /// </summary>
        private DataPoint _selectedPoint = DataPoint.Undefined;                 //Referenz auf das Koordianten-Element das per Drag 'n' Drop verschoben werden soll
        protected SubConfigView_2DGraphModel _model = null;                     //Datenverwaltungs-Klasse
        protected EcgSetting _setting = new EcgSetting(0, 0, 0);                //EcgSetting, dem die View zugeordnet ist
        protected byte _memoryBankNumber = 0;                                   //haelt Information ueber Number der MemoryBank dieses EcgSettings
        protected byte _memoryBankDataOffset = 0;                               //haelt Information ueber Dataoffset dieses EcgSettings
        protected byte _memoryBankDataLength = 0;                               //haelt Information ueber Datalength dieses EcgSettings
        /// <summary>
        /// A RoundTransformator or VoidTransformator here counts as not yet configured and is
        /// replaced in init.
        /// </summary>
        protected ITransformator _transformatorX = new RoundTransformator();    //hält Transformator für die x-achse hält (Transformation der Werte, die im Grafen angezeigt werden sollen)
        protected ITransformator _transformatorY = new RoundTransformator();    //hält Transformator für die y-achse hält (Transformation der Werte, die im Grafen angezeigt werden sollen)
        bool _warningEnabled = false;                                           //falls true, wird ein Punkt, der sich der maximalen Y-Achse nähert, rot eingefaerbt
        /// <summary>
        /// Set on focus only when the old text parses; the LostFocus handlers act only while it is
        /// true.
        /// </summary>
        bool _valueChanged = false;                                             //wird true, falls sich der Wert in einem der Textfelder geändert hat
        /// <summary>
        /// Holds the X text from before the edit, used to find the point being changed.
        /// </summary>
        double _tmpX = 0;                                                       //temporaerer Wert der Änderungen am x-Wert berechnen hilft
        double _tmpY = 0;                                                       //temporaerer Wert der Änderungen am y-Wert berechnen hilft
        /// <summary>
        /// Last touch position, used to skip touch moves of 5 screen units or less.
        /// </summary>
        ScreenPoint _lastPosition = new ScreenPoint(0, 0);                      //letzter Punkt der angeklickt wurde

        /// <summary>
        /// Standardkonstruktor
        /// </summary>
        /// <param name="pController">Referenz auf den Controller</param>
        public SubConfigView_2DGraph(EcgController pController)
        {
            // The plot view and table grid must exist before init uses them.
            InitializeComponent();

            _controller = pController;

            // _model is still null at this point, so the base init does nothing unless a derived
            // init sets the model first.
            init();
        }

        /// <summary>
        /// bestimmt das anzuzeigende Modell (kann ein Model oder ModelWrapper sein) und stoest den den updatemodell an
        /// </summary>
        public SubConfigView_2DGraphModel Model
        {
            get
            {
                return _model;
            }
            set
            {
                _model = value;
                // Deferred to the dispatcher so the plot view is set on the UI thread after the
                // setter returns.
                Dispatcher.BeginInvoke(new dispatcherCallback(()=>updateModel()));
             }
        }

        /// <summary>
        /// updated das Modell
        /// </summary>
        private void updateModel()
        {
            MyOxyPlot.Model = _model;
        }

        /// <summary>
        ///  Aktiviert den Graph
        /// </summary>
        public Boolean GraphIsActive
        {
            get
            {
                // Without a model the graph counts as inactive, which disables the table text
                // boxes and clicks on the plot.
                bool tmp = false;
                if (_model != null)
                {
                    tmp = _model.GraphIsActive;
                }
                return tmp;
            }
            set
            {
                if (_model != null)
                {
                    _model.GraphIsActive = value;
                }

            }
        }

        /// <summary>
        ///  Aktiviert die Warnung
        /// </summary>
        public Boolean WarningEnabled
        {
            get
            {
                return _warningEnabled;
            }
            set
            {
                _warningEnabled = value;
            }
        }

        /// <summary>
        /// initialisiert die Überschriften im Grid
        /// </summary>
        protected void initTableHeadline()
        {
            if (_model != null)
            {
                //Headline1
                TextBlock tbLine1 = new TextBlock()
                {
                    Text = _model.XTitleShort
                };
                // Column 0 holds X and column 2 holds Y; column 1 is the 5-unit gap from the XAML.
                Grid.SetColumn(tbLine1, 0);
                Grid.SetRow(tbLine1, 0);
                StackPanel_Table_Grid.Children.Add(tbLine1);

                //Headline2
                TextBlock tbLine2 = new TextBlock()
                {
                    Text = _model.YTitleShort
                };
                Grid.SetColumn(tbLine2, 2);
                Grid.SetRow(tbLine2, 0);
                StackPanel_Table_Grid.Children.Add(tbLine2);
            }
        }

        /// <summary>
        /// initialisiert das Control
        /// </summary>
        protected virtual void init()
        {
            if (_model != null)
            {
                // Transformers are made only for axes that still hold a default one, so ones set
                // by a derived class are kept.
                TransformatorFactory tf = new TransformatorFactory(_controller);
                if (
                        (_transformatorX is RoundTransformator)
                    ||  (_transformatorX is VoidTransformator)
                    )
                {
                    _transformatorX = tf.produceTransformator(_memoryBankNumber, _memoryBankDataOffset, _memoryBankDataLength, "x");
                }
                if (
                        (_transformatorY is RoundTransformator)
                    ||  (_transformatorY is VoidTransformator)
                    )
                {
                    _transformatorY = tf.produceTransformator(_memoryBankNumber, _memoryBankDataOffset, _memoryBankDataLength, "y");
                }
                
                // Points must be loaded before refresh, which draws them and writes them back to
                // the setting.
                initPoints();
                MyOxyPlot.Model = _model;
                refresh();

                // Handlers are added on every init call; calling init twice on the same model
                // would run each handler twice.
                _model.MouseDown += OxyPlot_LineSeries_MouseDown;
                _model.TouchStarted += OxyPlot_LineSeries_TouchStarted;
                _model.MouseMove += OxyPlot_LineSeries_MouseMove;
                _model.TouchDelta += OxyPlot_LineSeries_TouchDelta;
                _model.MouseUp += OxyPlot_LineSeries_MouseUp;
                _model.TouchCompleted += OxyPlot_LineSeries_TouchCompleted;
            }
        }

        /// <summary>
        /// aktualisiert die gesamte Anzeige
        /// </summary>
        protected void refresh()
        {
            // Re-reads the setting so the table and the saved bytes start from the controller's
            // current values.
            _setting = _controller.getSetting(_memoryBankNumber, _memoryBankDataOffset, _memoryBankDataLength);
            clearTable();
            if (
                    (_model != null)
                &&  (_setting != null)
                &&  (_setting.Values != null)
                &&  (_setting.Values.Count % 2 == 0)
                )
            {
                _model.draw();
                initTableHeadline();
                // Data rows start at 2 and step by 2, because each point adds a 3-unit spacer row
                // and a 25-unit value row after header row 0.
                int row = 2;
                foreach (DataPoint point in _model.Points)
                {
                    double x = point.X;
                    double y = point.Y;
                    // Back-transforming then transforming again shows the value the stored byte
                    // will really hold, not the raw dragged position.
                    _transformatorX.backTransform(ref x);
                    _transformatorX.transform(ref x);
                    _transformatorY.backTransform(ref y);
                    _transformatorY.transform(ref y);
                    addPointToTable(row, x, y);
                    row += 2;
                }
                _model.InvalidatePlot(true);
                // Every refresh writes the current points back to the device setting.
                saveSettings();
            }
        }

        /// <summary>
        /// initialisiert die Punkt-Objekte im Model
        /// </summary>
        private void initPoints()
        {
            // Builds the points from the stored bytes: byte i is x, byte i+1 is y, each passed
            // through its axis transformer.
            _setting = _controller.getSetting(_memoryBankNumber, _memoryBankDataOffset, _memoryBankDataLength);
            clearTable();
            if (
                    (_model != null)
                &&  (_setting != null)
                &&  (_setting.Values != null)
                &&  (_setting.Values.Count % 2 == 0)
                )
            {
                initTableHeadline();
                // Old points are dropped first so a reload does not add to the existing curve.
                _model.clearPoints();                
                for (int i = 0; i < _setting.Values.Count; i += 2)
                {
                    double x = _setting.Values[i];
                    double y = _setting.Values[i + 1];
                    _transformatorX.transform(ref x);
                    _transformatorY.transform(ref y);
                    _model.addPoint(new DataPoint(x, y));
                }
            }
        }

        /// <summary>
        /// loescht alle bisherigen Wertefelder im Grid
        /// </summary>
        private void clearTable()
        {
            StackPanel_Table_Grid.RowDefinitions.Clear();
            // The header row is added again at once because clearing removed all row definitions.
            GridManager.addRow(StackPanel_Table_Grid, 25);
            // Removes the text boxes; the header is added again later by initTableHeadline.
            StackPanel_Table_Grid.Children.Clear();
        }

        /// <summary>
        /// fügt ein Textfeldpaar in die GridView ein
        /// </summary>
        /// <param name="pNumPoint">Nummer des Punktes, der auch die Row-Position des Textfeldpaars im Grid ist</param>
        /// <param name="pX">X-Wert</param>
        /// <param name="pY">Y-Wert</param>
        /// <summary>
        /// The value the table shows for a point coordinate: the value the stored byte will hold,
        /// rounded to one decimal as addPointToTable rounds it.
        /// </summary>
        private static double shownValue(ITransformator pTransformator, double pValue)
        {
            pTransformator.backTransform(ref pValue);
            pTransformator.transform(ref pValue);
            return Math.Round(pValue, 1);
        }

        private void addPointToTable(int pNumPoint, double pX, double pY)
        {
            if (_model != null)
            {
                // Shown values are rounded to one decimal, so the point lookup on focus loss
                // compares with this rounded text.
                pX = Math.Round(pX, 1);
                pY = Math.Round(pY, 1);

                Axis axisMaxY = _model.getAxisY();

                //abstandshalter
                GridManager.addRow(StackPanel_Table_Grid, 3);

                GridManager.addRow(StackPanel_Table_Grid, 25);

                TextBox tb = new TextBox()
                {
                    Name = "x_" + pNumPoint,
                    Text = pX.ToString(),
                    Width = 42,
                    IsEnabled = GraphIsActive,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left
                };

                tb.GotFocus += TextBox_X_GotFocus;
                tb.LostFocus += TextBox_X_LostFocus;
                tb.KeyUp += TextBox_X_KeyUp;

                Grid.SetColumn(tb, 0);
                Grid.SetRow(tb, pNumPoint);
                StackPanel_Table_Grid.Children.Add(tb);

                TextBox tb2 = new TextBox()
                {
                    Tag = pNumPoint,
                    Text = pY.ToString(),
                    Width = 42,
                    IsEnabled = GraphIsActive,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left
                };
                
                //Warnung falls Wert nahe Limit
                if ((WarningEnabled) && (pY > axisMaxY.Maximum - 5))
                {
                    tb2.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF3333");
                }
                else
                {
                    tb2.Background = Brushes.White;
                }

                tb2.GotFocus += TextBox_Y_GotFocus;
                tb2.LostFocus += TextBox_Y_LostFocus;
                tb2.KeyUp += TextBox_Y_KeyUp;

                Grid.SetColumn(tb2, 2);
                Grid.SetRow(tb2, pNumPoint);
                StackPanel_Table_Grid.Children.Add(tb2);
            }
        }

        /// <summary>
        /// Handler: für GotFocus-Event der X-TextBox. Übergibt in den globalen Wert die Textboxwerte vor der Änderung.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_X_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            _valueChanged = false;
            // Stores the value before the edit; text that does not parse blocks the focus-loss
            // update.
            if (double.TryParse(tb.Text, out _tmpX))
            {
                _valueChanged = true;
            }
            else
            {
                _valueChanged = false;
            }
        }

        /// <summary>
        /// Handler: für KeyUp-Event der X-TextBox. Beim Enter-Key wird das LostFocus-Event aufgerufen.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_X_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            Key k = e.Key;
            switch (k)
            {
                case Key.Return:
                    {
                        // Enter applies the edit at once through the focus-loss logic while the
                        // box keeps focus.
                        TextBox_X_LostFocus(sender, null);
                    }
                    break;
            }
        }

        /// <summary>
        /// Handler: für LostFocus-Event der X-TextBox. Stösst den DataPointSelected-Event des Models an  ( von da und die werte in die einzelnen Punkte übernehmen).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_X_LostFocus(object sender, RoutedEventArgs e)
        {
            if ((_model != null) && _valueChanged)
            {
                TextBox tb = sender as TextBox;   

                //Wert der TextBox hat sich geändert: Zum Eventhandler wandern und das Point anpassen
                OxyMouseEventArgs mea = new OxyMouseEventArgs();

                //Selektiert den Punkt der bearbeitet werden soll
                double valX = _tmpX;
                // Finds the point whose shown X, transformed and rounded as in the table, equals the
                // old text.
                DataPoint point = _model.Points.Find((el) => shownValue(_transformatorX, el.X) == valX);
                double screenX = _model.getAxisX().Transform(point.X);
                double screenY = _model.getAxisY().Transform(point.Y);
                mea.Position = new ScreenPoint(screenX, screenY);
                // Simulates a click on the old point so the usual drag path selects it.
                OxyPlot_LineSeries_MouseDown(null, mea);
                

                if (double.TryParse(tb.Text, out _tmpX))
                {
                    screenX = _model.getAxisX().Transform(_tmpX);

                    //Zu beschnittende Punkte rauskicken (1 bis n-1)
                    for (int i = 1; i < _model.Points.Count - 1; i++)
                    {
                        DataPoint tp = _model.Points[i];
                        if (valX < _tmpX)
                        {
                            if (
                                    (tp.X > valX)
                                &&  (tp.X < _tmpX)
                                )
                            {
                                _model.Points.Remove(tp);
                                // Removing shifts later points left, so the index steps back to
                                // check the same slot again.
                                i--; //rutscht alles eins nach links
                            }
                        }
                        else
                        {
                            if (
                                    (tp.X < valX)
                                &&  (tp.X > _tmpX)
                                )
                            {
                                _model.Points.Remove(tp);
                                i--; //rutscht alles eins nach links
                            }
                        }

                    }

                    mea.Position = new ScreenPoint(screenX, screenY);
                    // Simulated drag to the new X at the old Y.
                    OxyPlot_LineSeries_MouseMove(null, mea);
                }
                // The release ends the selection, also when the new text does not parse.
                OxyPlot_LineSeries_MouseUp(null, null);                    
            }
        }

        /// <summary>
        /// Handler: für GotFocus-Event der Y-TextBox. Übergibt in den globalen Wert die Textboxwerte vor der Änderung.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_Y_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            _valueChanged = false;
            if (double.TryParse(tb.Text, out _tmpY))
            {
                _valueChanged = true;
            }
            else
            {
                _valueChanged = false;
            }
        }

        /// <summary>
        /// Handler: für KeyUp-Event der Y-TextBox. Beim Enter-Key wird das LostFocus-Event aufgerufen.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_Y_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            Key k = e.Key;
            switch (k)
            {
                case Key.Return:
                    {
                        TextBox_Y_LostFocus(sender, null);
                    }
                    break;
            }
        }

        /// <summary>
        /// Handler: für LostFocus-Event der Y-TextBox. Stösst den DataPointSelected-Event des Models an  ( von da und die werte in die einzelnen Punkte übernehmen).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_Y_LostFocus(object sender, RoutedEventArgs e)
        {
            if ((_model != null) && _valueChanged)
            {
                TextBox tb = sender as TextBox;



                //Wert der TextBox hat sich geändert: Zum Eventhandler wandern und das Point anpassen
                OxyMouseEventArgs dpsea = new OxyMouseEventArgs();

                UIElementCollection uiec = StackPanel_Table_Grid.Children;

                // The matching X box gives the point's X so the point is found by both
                // coordinates.
                object tbX = null;
                foreach (System.Windows.UIElement s in uiec)
                {
                    if (
                            (s is TextBox)
                        &&  ((TextBox)s).Name == "x_" + tb.Tag
                        )
                    {
                        tbX = s;
                        break;
                    }
                }

                if (
                        (tbX != null)
                    &&  (double.TryParse(((TextBox)tbX).Text, out _tmpX))
                    )
                {
                    double valX = _tmpX;

                    //Selektiert den Punkt der bearbeitet werden soll
                    DataPoint point = _model.Points.Find((el) => (shownValue(_transformatorX, el.X) == valX) && (shownValue(_transformatorY, el.Y) == _tmpY));
                    double screenX = _model.getAxisX().Transform(point.X);
                    double screenY = _model.getAxisY().Transform(point.Y);
                    dpsea.Position = new ScreenPoint(screenX, screenY);
                    OxyPlot_LineSeries_MouseDown(null, dpsea);
                    

                    if (double.TryParse(tb.Text, out _tmpY))
                    {
                        
                        screenY = _model.getAxisY().Transform(_tmpY);
                        
                        dpsea.Position = new ScreenPoint(screenX, screenY);
                        OxyPlot_LineSeries_MouseMove(null, dpsea);
                    }
                    OxyPlot_LineSeries_MouseUp(null, null);
                }

                //nach den Änderungen selektierten Punkt wieder zurücksetzen
                _valueChanged = false;
            }
        }

        /// <summary>
        /// speichert die Änderungen in den ECG-Settings
        /// </summary>
        protected virtual void saveSettings()
        {
            // Assumes the plot model is a SubConfigView_2DGraphModel; any other type throws here.
            List<DataPoint> points = ((SubConfigView_2DGraphModel)MyOxyPlot.Model).Points;
            byte[] vals = _setting.Values.ToArray();
            // Writes only when the setting has the expected length and room for every point pair;
            // otherwise nothing is saved.
            if (
                    (vals.Length == _memoryBankDataLength)
                &&  (vals.Length >= points.Count * 2)
                &&  (vals.Length % 2 == 0)
                )
            {
                int i = 0;
                for (i = 0; i < vals.Length; i++)
                {
                    // Unused trailing pairs are zeroed so fewer points leave no old data behind.
                    vals[i] = 0;
                }
                i = 0;
                foreach (DataPoint point in points)
                {
                    double x = point.X;
                    double y = point.Y;

                    _transformatorX.backTransform(ref x);
                    _transformatorY.backTransform(ref y);

                    // Each coordinate is back-transformed and rounded to a byte; values outside 0
                    // to 255 are not clamped before the cast.
                    vals[i] = (byte)Math.Round(x);
                    vals[i + 1] = (byte)Math.Round(y);

                    i += 2;

                }
                _setting.Values = new List<byte>(vals);
                _controller.setSetting(_setting);
            }
        }

        /// <summary>
        /// Handler für das TouchDeltaEvent. Touchbewegung auf dem Graphen. Es wird entschieden, ob eingreifen in Abhängigkeit der Delta-Viewbewegung vorgenommen werden soll.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OxyPlot_LineSeries_TouchDelta(object sender, OxyTouchEventArgs e)
        {
            // Distance from the last touch. Example: a move from (0,0) to (3,4) gives 5 and is
            // skipped because it is not greater than 5.
            double delta = Math.Sqrt(Math.Pow(_lastPosition.X - e.Position.X, 2) + Math.Pow(_lastPosition.Y - e.Position.Y, 2));
            _lastPosition = e.Position;
            if (delta > 5)
            {
                handleMoveEvent(e.Position);
            }
        }

        /// <summary>
        /// Handler für das MouseMove-Event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OxyPlot_LineSeries_MouseMove(object sender, OxyMouseEventArgs e)
        {
            handleMoveEvent(e.Position);
        }

        /// <summary>
        /// Handler für das TouchCompleted-Event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OxyPlot_LineSeries_TouchCompleted(object sender, OxyTouchEventArgs e)
        {
            handleClickReleaseEvent();
        }

        /// <summary>
        /// Handler für das MouseUp-Event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OxyPlot_LineSeries_MouseUp(object sender, OxyMouseEventArgs e)
        {
            handleClickReleaseEvent();
        }

        /// <summary>
        /// behandelt Event wenn ein Punkt verschoben wird.
        /// </summary>
        /// <param name="pPoint">Screenkoordinaten des Zielpunkts</param>
        private void handleMoveEvent(ScreenPoint pPoint)
        {
            if (_selectedPoint.Equals(DataPoint.Undefined))
            {
                return;
            }
            
            // The model returns the moved point, which becomes the new selection so the drag keeps
            // going.
            _selectedPoint = ((SubConfigView_2DGraphModel)MyOxyPlot.Model).updatePoint(_selectedPoint, pPoint);
            // Every drag step redraws and saves the setting again.
            refresh();
        }

        /// <summary>
        /// behandelt Event wenn ein EcgSetting-Punkt nicht mehr verschoben wird
        /// </summary>
        private void handleClickReleaseEvent()
        {
            _selectedPoint = DataPoint.Undefined;
        }

        /// <summary>
        /// behandelt Click-Event erzeugt eventuell einen neuen Punkt, oder setzt den neuen Zielpunkt des Drag-Events
        /// </summary>
        /// <param name="pPoint">Position auf dem Graphen, die durch das Click-Event angeklickt wurde (Screenkoordinaten)</param>
        private void handleClickEvent(ScreenPoint pPoint)
        {
            if (GraphIsActive)
            {

                SubConfigView_2DGraphModel model = MyOxyPlot.Model as SubConfigView_2DGraphModel;
                List<DataPoint> points = _model.Points;


                // Serie am angeklickten Punkt ermitteln
                Series selectedSerie = model.GetSeriesFromPoint(pPoint, 30);

                // Add processed point to the serie
                if (selectedSerie != null)
                {
                    // Takes the nearest point on a series within 30 screen units of the click.
                    DataPoint p = selectedSerie.GetNearestPoint(pPoint, false).DataPoint;
                    // When no new point is added, the existing point is selected for dragging.
                    if (!(model.addPoint(p, new ScreenPoint(pPoint.X, pPoint.Y))))
                    {
                        _selectedPoint = p;
                    }
                    refresh();
                }
            }
        }

        /// <summary>
        /// Handler für das TouchStarted-Event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OxyPlot_LineSeries_TouchStarted(object sender, OxyTouchEventArgs e)
        {
            handleClickEvent(e.Position);
        }

        //zum Thread: checkt, ob das Model geändert wurde und triggert dann eine Initialisierung
        private bool _isObservingModel = false;
        private Thread _thObserveModel = null;

        /// <summary>
        /// Handler für das MouseDown-Event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OxyPlot_LineSeries_MouseDown(object sender, OxyMouseEventArgs e)
        {
            handleClickEvent(e.Position);
        }

        protected delegate void dispatcherCallback();
        /// <summary>
        /// Threadmethode: Observiert zyklisch Änderungen des Modells und ruft die jeweilige Refreshmethode auf
        /// </summary>
        private void thObserveModel()
        {
            while (
                        (_isObservingModel)
                    &&  (_model != null)
                    )
            {
                System.Diagnostics.Debug.WriteLine("observing settings");
                if (_model.UpdateGraph)
                {
                    // Both calls are queued on the UI thread; initPoints runs before refresh
                    // because they keep their queue order.
                    Dispatcher.BeginInvoke(new dispatcherCallback(initPoints));
                    Dispatcher.BeginInvoke(new dispatcherCallback(refresh));
                    _model.UpdateGraph = false;
                }
                // Waits about 200 ms in 10 ms steps so a stop request is noticed quickly.
                for (int i = 0; (_isObservingModel) && (i < 20); i++)
                {
                    Thread.Sleep(10);
                }
            }
        }

        /// <summary>
        /// übernimmt die Deselection falls vorhanden
        /// </summary>
        public void destruct()
        {
            // Clearing the flag ends the observer loop; the wait below blocks until the thread has
            // exited.
            _isObservingModel = false;
            if (
                    (_model != null)
                &&  (_model is IDestructable)
                )
            {
                ((IDestructable)_model).destruct();
            }
            while (
                        (_thObserveModel != null)
                    &&  (_thObserveModel.IsAlive)
                    )
            {
                Thread.Sleep(1);
            }
            _thObserveModel = null;
        }

        /// <summary>
        /// initalisert den Threads
        /// </summary>
        public void initialize()
        {
            //falls der Thread läuft diesen zuerst beenden
            if (
                    (_thObserveModel != null)
                &&  (_thObserveModel.IsAlive)
                )
            {
                // A running observer is stopped and waited for, so only one thread runs at a time.
                _isObservingModel = false;
                while (_thObserveModel.IsAlive)
                {
                    Thread.Sleep(1);
                }
            }
            _thObserveModel = new Thread(thObserveModel);
            // A background thread does not keep the process alive on exit.
            _thObserveModel.IsBackground = true;
            // Set before Start, otherwise the loop would end on its first check.
            _isObservingModel = true;
            _thObserveModel.Start();
        }
    }
}
