/*
 * Shows the current ECG project's name, ECG name, order number and firmware version. The control
 * subscribes to the EcgController as an observer when it is constructed. Each notification is
 * marshalled to the UI thread through the dispatcher, where update rewrites all the text blocks
 * from the project. destruct releases the subscription, and OnCompleted and OnError are ignored.
 */
using lantetra.lib.controller;
using lantetra.lib.interfaces;
using lantetra.lib.project;
using lantetra.Properties;
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace lantetra.uc.info
{
  /// <summary>
  /// Interaktionslogik für Uc_Ecg_Info.xaml
  /// </summary>
  public partial class Uc_Ecg_Info : UserControl, IObserver<EcgProject>, IDestructable
  {
    protected static Settings _settings = Settings.Default;

    private EcgController _controller = null;

    private IDisposable _unsubscriber = null;

    /// <summary>
    /// Built once per instance from the ColorError setting. It flags the firmware version whenever
    /// _controller.EcgSelected is false.
    /// </summary>
    protected SolidColorBrush _colorError = new SolidColorBrush(Color.FromArgb(_settings.ColorError.A, _settings.ColorError.R, _settings.ColorError.G, _settings.ColorError.B));

    public Uc_Ecg_Info(EcgController pController)
    {
      InitializeComponent();
      _controller = pController;
      // The returned handle is kept so that destruct can end the subscription.
      _unsubscriber = _controller.Subscribe(this);
      Label_EcgName.Content = lantetra.Properties.Resources.text_ecg_name;
      Label_FwVersion.Content = lantetra.Properties.Resources.text_fw_version;
      Label_OrderNumber.Content = lantetra.Properties.Resources.text_order_number;
      Label_ProjectName.Content = lantetra.Properties.Resources.text_project_name;
    }

    private delegate void dispatcherCallback(EcgProject pProject);

    private void update(EcgProject pProject)
    {
      // The text is the name passed through Utilities.substring with start 0 and length 25, while
      // the tooltip carries the full name.
      textblock_ProjectName.Text = _velrobex.lib.utilities.Utilities.substring(pProject.Name, 0, 25);
      textblock_ProjectName.ToolTip = pProject.Name;
      textblock_EcgName.Text = pProject.EcgName;
      // An order number of 0 is shown as an empty field rather than as "0".
      if (pProject.OrderNumber != 0)
      {
        textblock_OrderNumber.Text = pProject.OrderNumber.ToString();
      }
      else
      {
        textblock_OrderNumber.Text = string.Empty;
      }
      // A new tooltip is built on every update and is hidden whenever there is no message to show.
      ToolTip vToolTip = new ToolTip();
      if (pProject.Firmware != null)
      {
        textblock_Firmware.Text = pProject.Firmware.Version;
        if (_controller.EcgSelected)
        {
          vToolTip.Visibility = Visibility.Hidden;
          textblock_Firmware.Foreground = Brushes.White;
        }
        else
        {
          vToolTip.Content = lantetra.Properties.Resources.tooltip_wrong_ecg_firmware;
          textblock_Firmware.Foreground = _colorError;
        }
      }
      else
      {

        vToolTip.Visibility = Visibility.Hidden;
        textblock_Firmware.Text = string.Empty;
      }
      textblock_Firmware.ToolTip = vToolTip;
    }

    public void OnCompleted()
    {
    }

    public void OnError(Exception error)
    {
    }

    public void OnNext(EcgProject value)
    {
      // BeginInvoke queues update without waiting, so the notifying thread is not blocked and
      // updates at the same priority run in arrival order.
      this.Dispatcher.BeginInvoke(new dispatcherCallback(update), value);
    }

    public void destruct()
    {
      if (_unsubscriber != null)
      {
        _unsubscriber.Dispose();
      }
      else
      {
      }
    }
  }
}
