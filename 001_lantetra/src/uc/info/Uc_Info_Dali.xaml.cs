/*
 * Drives the DALI info panel: a language toggle for tooltips, a bus-power checkbox that sends a
 * fixed 7-byte command through the DaliController, a scrolling protocol log and a blink test. The
 * blink test uses a one-second System.Timers.Timer whose static handler alternates two commands.
 * Because that handler runs off the UI thread, logging and sending are queued on the application
 * dispatcher. The controller sits in a static field so the handler can reach it, which means the
 * most recently constructed instance's controller is the one used.
 */
using lantetra.lib.controller;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace lantetra.uc.info
{
  /// <summary>
  /// Interaktionslogik für Uc_Dali_Info.xaml
  /// </summary>
  public partial class Uc_Dali_Info : UserControl, lantetra.lib.interfaces.IDestructable
  {
    private static DaliController _controller = null;

    private System.Timers.Timer _timer = new System.Timers.Timer(1000);
    /// <summary>
    /// 1 means English is shown and 0 means German, which matches the SpracheEnglish call in the
    /// constructor.
    /// </summary>
    private byte Sprache = 1;
    private DateTime ZeitStempel = new DateTime();
    /// <summary>
    /// Shared blink phase: 0 sends the step logged as Recall Max Level next, and 1 sends the step
    /// logged as Recall Min Level. It is not reset when the timer stops, so a restart continues the
    /// alternation.
    /// </summary>
    private static byte TestStatus = 0;

    public Uc_Dali_Info(DaliController pController)
    {
      InitializeComponent();
      _controller = pController;
      _timer.Elapsed += OnTimedEvent;
      SpracheEnglish();
    }

    /// <summary>
    /// Called by DaliController.destruct when the module is left, so the blink test stops sending.
    /// </summary>
    public void destruct()
    {
      _timer.Stop();
    }

    public void Button_Sprache_Click(object sender, RoutedEventArgs e)
    {
      if (Sprache == 0)
      {
        Sprache = 1;
        SpracheEnglish();
      }
      else
      {
        Sprache = 0;
        SpracheDeutsch();
      }
    }

    public void SpracheDeutsch()
    {
      // The button names the language it will switch to. Each language method also calls the
      // matching switch on the controller.
      Button_Sprache.Content = "English";
      Button_Clear.ToolTip = "Löscht das Control-Window";
      Button_Sprache.ToolTip = "Wechselt die Sprach-Auswahl";
      InfoTestCheckBox.ToolTip = "Testfunktion: Blinken Im Sekundentakt";
      InfoBusVoltageCheckBox.ToolTip = "Aktiviert/Deaktiviert Dali-Busspannung";
      ControlWindow.ToolTip = "Auflistung des Dali-Protokolls";
      _controller.SprachUmschaltungDeutsch();
    }

    public void SpracheEnglish()
    {
      Button_Sprache.Content = "Deutsch";
      Button_Clear.ToolTip = "Clear the Control-Window";
      Button_Sprache.ToolTip = "Change language of remarks";
      InfoTestCheckBox.ToolTip = "Test-function: blinking every second";
      InfoBusVoltageCheckBox.ToolTip = "Activate or switch off Dali bus power";
      ControlWindow.ToolTip = "List of Dali Protocoll";
      _controller.SprachUmschaltungEnglish();
    }

    public void Button_Clear_Click(object sender, RoutedEventArgs e)
    {
      ControlWindow.Items.Clear();
    }

    private void CheckBox_Checked(object sender, RoutedEventArgs e)
    {
      if (_controller != null)
      {
        // A fresh array is built per click, and only index 3 varies: 1 when the bus-voltage box is
        // checked and 0 otherwise. Because it reads IsChecked, it sends the right value whichever
        // check event calls it.
        byte[] b = { 0x2A, 0x80, 0x06, 0x00, 0x00, 0x00, 0x00 };
        if (InfoBusVoltageCheckBox.IsChecked == true)
        {
          b[3] = 0x01;
        }
        else
        {
          b[3] = 0x00;
        }
        _controller.sendBytes(b);
      }
    }

    public void WindowLogging(string DatenTransfer)
    {
      ControlWindow.Items.Add(DatenTransfer);
      ControlWindow.Items.Refresh();
      // Selecting the last item and scrolling to it keeps the newest entry visible. The method
      // works on the list control, so it has to run on the UI thread.
      ControlWindow.SelectedIndex = ControlWindow.Items.Count - 1;
      ControlWindow.ScrollIntoView(ControlWindow.SelectedItem);
    }

    private void CheckBox_InfoTest(object sender, RoutedEventArgs e)
    {
      if (_controller != null)
      {
        if (InfoTestCheckBox.IsChecked == true)
        {
          _timer.Start();
        }
        else
        {
          _timer.Stop();
        }
      }
    }

    delegate void dispatcherCallback();

    /// <summary>
    /// Runs on a thread-pool thread every second. The command array is new on each tick, so each
    /// queued send lambda captures its own bytes. The log call is queued before the send, so at
    /// equal priority the log line comes first.
    /// </summary>
    private static void OnTimedEvent(Object source, ElapsedEventArgs e)
    {
      byte[] command = { 0x2A, 0x00, 0x00, 0xFF, 0x05, 0x00, 0x00 };
      if (TestStatus == 0)
      {
        // This is the same value as the initializer. The other phase changes index 4 to 0x06.
        command[4] = 0x05;
        TestStatus = 1;
        Application.Current.Dispatcher.BeginInvoke(new dispatcherCallback(() => _controller.log("Test: Recall Max Level")));
      }
      else
      {
        command[4] = 0x06;
        TestStatus = 0;
        Application.Current.Dispatcher.BeginInvoke(new dispatcherCallback(() => _controller.log("Test: Recall Min Level")));
      }
      Application.Current.Dispatcher.BeginInvoke(new dispatcherCallback(() => _controller.sendBytes(command)));
    }
  }
}
