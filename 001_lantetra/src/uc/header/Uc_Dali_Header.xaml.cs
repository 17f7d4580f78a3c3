/*
 * Builds the DALI module's breadcrumb header: a fixed root button in column 0 that returns to the
 * DALI desk view, followed by the caller's link buttons. Each updateBreadcrumb call clears the
 * grid and rebuilds it through init, so the root button is recreated before any links are placed.
 * Every link button is shown locked and disabled.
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
  /// Uc_Dali_Header.xaml에 대한 상호 작용 논리
  /// </summary>
  public partial class Uc_Dali_Header : UserControl, IBreadcrumb
  {
    /// <summary>
    /// The root button's navigation goes to this controller, and the click handler does nothing
    /// while it is null.
    /// </summary>
    private DaliController _controller = null;

    public Uc_Dali_Header(DaliController pEcgController)
    {
      _controller = pEcgController;
      InitializeComponent();
      init();
    }

    private void init()
    {
      ButtonExeliqo _button = new ButtonDali360();
      _button.assignButtonClickEventHandler(button_Breadcrumb_Click);
      Grid.SetRow(_button, 0);
      Grid.SetColumn(_button, 0);
      _button.ColorCurrent = _button.ColorActive;
      _button.ButtonStateLocked = true;
      Grid_Header_Dali.Children.Add(_button);
    }

    public void updateBreadcrumb(List<ButtonLink> pButtonLinks)
    {
      Grid_Header_Dali.Children.Clear();
      init();
      if (pButtonLinks != null)
      {
        // Links go to even columns starting at 2. A null link, or a link without a button, is
        // skipped without using a column, so three valid links land in columns 2, 4 and 6.
        int _column = 2;
        foreach (ButtonLink _link in pButtonLinks)
        {
          if ((_link != null) && (_link.Button != null))
          {
            // Setzt den Hintergrund auf schwarz
            _link.Button.ColorBackground = new SolidColorBrush(Color.FromArgb(255, 0, 0,0));

            Grid.SetRow(_link.Button, 0);
            Grid.SetColumn(_link.Button, _column);
            _link.Button.ColorCurrent = _link.Button.ColorActive;
            _link.Button.ButtonStateLocked = true;
            _link.Button.Tag = (int)_link.View;
            Grid_Header_Dali.Children.Add(_link.Button);

           // Every link is disabled whatever its view, so in this header only the root button
           // navigates.
           _link.Button.Button_Exeliqo.IsEnabled = false;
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
        Grid_Header_Dali.Children.Clear();
        init();
      }
    }

    /// <summary>
    /// Wired only to the root button. It loads the desk view and then marks the click as handled on
    /// the sending button.
    /// </summary>
    private void button_Breadcrumb_Click(object sender, EventArgs e)
    {
      if (_controller != null)
      {
        if (sender is ButtonExeliqo)
        {
          _controller.loadView(View.VIEW_DALI_DESK);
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
