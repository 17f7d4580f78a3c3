/*
 * Builds the ECG module's breadcrumb header: a root button in column 0 that opens the ECG entry
 * page, followed by link buttons that each open the view they carry. updateBreadcrumb clears the
 * grid and calls init first, so the root button is rebuilt and the user level is read again on
 * every update. Each link's view travels through its button's Tag as an int and is cast back to
 * View when the button is clicked.
 */
using lantetra.lib.button_link;
using lantetra.lib.controller;
using lantetra.lib.enums;
using lantetra.lib.interfaces;
using lantetra.lib.registry_manager;
using lantetra.uc.button;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;

namespace lantetra.uc.header
{
  /// <summary>
  /// Uc_ECG_Header.xaml에 대한 상호 작용 논리
  /// </summary>
  public partial class Uc_Ecg_Header : UserControl, IBreadcrumb
  {
    private EcgController _controller = null;

    public Uc_Ecg_Header(EcgController pEcgController)
    {
      _controller = pEcgController;
      InitializeComponent();
      init();
    }

    private void init()
    {
      ButtonExeliqo _button = new ButtonEcg();
      // This is read on every init, so a changed user level takes effect at the next breadcrumb
      // update.
      UserLevel userLevel = RegistryManager.getUserLevel();

      // 생산레벨이면 x-off
      if (userLevel == UserLevel.PRODUCTION)
      {
        // At production level the root button gets no click handler, so it cannot open the entry
        // page.
        _button.off();
      }
      else
      {
        _button.assignButtonClickEventHandler(button_ECG_Click);
      }
      
      Grid.SetRow(_button, 0);
      Grid.SetColumn(_button, 0);
      _button.ColorCurrent = _button.ColorActive;
      _button.ButtonStateLocked = true;
      Grid_Header.Children.Add(_button);
    }

    public void updateBreadcrumb(List<ButtonLink> pButtonLinks)
    {
      Grid_Header.Children.Clear();
      init();
      if (pButtonLinks != null)
      {
        // Columns step by 2 from 2 (2, 4, 6 and so on), and a skipped null link uses no column.
        int _column = 2;
        foreach (ButtonLink _link in pButtonLinks)
        {
          if ((_link != null) && (_link.Button != null))
          {
            // Setzt den Hintergrund auf schwarz
            _link.Button.ColorBackground = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));

            Grid.SetRow(_link.Button, 0);
            Grid.SetColumn(_link.Button, _column);
            _link.Button.ColorCurrent = _link.Button.ColorActive;
            _link.Button.ButtonStateLocked = true;
            // button_Breadcrumb_Click reads this back and casts the boxed int to View.
            _link.Button.Tag = (int)_link.View;
            Grid_Header.Children.Add(_link.Button);
            // A link bound to no view (VIEW_EMPTY) is shown but disabled; all others navigate to their own view.
            if (_link.View != View.VIEW_EMPTY)
            {
              _link.Button.assignButtonClickEventHandler(button_Breadcrumb_Click);
            }
            else
            {
              _link.Button.Button_Exeliqo.IsEnabled = false;
            }
            _column = _column + 2;
          }
          else
          {
            continue;
          }
        }
      }
      else
      {
        Grid_Header.Children.Clear();
        init();
      }
    }

    /// <summary>
    /// This navigates to the view stored in the clicked button's Tag. Links with VIEW_EMPTY never
    /// reach it because they get no handler.
    /// </summary>
    private void button_Breadcrumb_Click(object sender, EventArgs e)
    {
      if (sender is ButtonExeliqo)
      {
        _controller.loadView((View)(sender as ButtonExeliqo).Tag);
      }
      else
      {
      }
    }

    /// <summary>
    /// Root button handler, attached only below production level. It opens the entry page and then
    /// marks the click as handled.
    /// </summary>
    private void button_ECG_Click(object sender, EventArgs e)
    {
      if (_controller != null)
      {
        if (sender is ButtonExeliqo)
        {
          _controller.loadView(View.VIEW_ECG_ENTRYPAGE);
          (sender as ButtonExeliqo).notifyButtonClickEventHandled();
        }
        else
        {
        }
      }
      else
      {
      }
    }
  }
}
