/*
 * Builds a column of DALI navigation buttons and maps each button to the view the controller loads
 * for it. The constructor adds the buttons in order through addButton, which grows the grid and
 * wires up the shared click handler. On a click, the handler first unlocks every button through
 * reset, then asks the controller for the mapped view, then notifies the clicked button.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using lantetra.lib.controller;
using lantetra.lib.enums;
using lantetra.lib.grid_manager;
using lantetra.uc.button;

namespace lantetra.uc.navi
{
    /// <summary>
    /// Navigation of the DALI module: one button per view that DaliController loads.
    /// </summary>
    public class Uc_Dali_Navi : UserControl
    {
        private DaliController _controller = null;
        private Grid _grid = new Grid();
        /// <summary>
        /// Keyed by button instance; Dictionary.Add throws if the same button is added twice.
        /// </summary>
        private Dictionary<ButtonExeliqo, View> _buttonViews = new Dictionary<ButtonExeliqo, View>();

        public Uc_Dali_Navi(DaliController pController)
        {
            _controller = pController;
            Content = _grid;

            addButton(new ButtonDesk(), View.VIEW_DALI_DESK);
            addButton(new ButtonScanDali(), View.VIEW_DALI_SCAN_DALI);
            addButton(new ButtonAddress(), View.VIEW_DALI_ADDRESS);
            addButton(new ButtonDT8(), View.VIEW_DALI_DT8);
            addButton(new ButtonDali2(), View.VIEW_DALI_DALI_2);
            addButton(new ButtonDeviceReport(), View.VIEW_DALI_DEVICE_REPORT);
            addButton(new ButtonDaliMonitoring(), View.VIEW_DALI_MONITORING);
        }

        /// <summary>
        /// Each button gets a 50 px row, with a 3 px spacer row before all but the first.
        /// </summary>
        private void addButton(ButtonExeliqo pButton, View pView)
        {
            // The row count is zero only before the first button, so no spacer goes above it. The
            // third button, for example, follows rows 50, 3, 50 and 3 and lands at row 4.
            if (_grid.RowDefinitions.Count > 0)
            {
                GridManager.addRow(_grid, 3.0);
            }
            GridManager.addRow(_grid, 50.0);

            // Count - 1 is the 50 px row just added.
            Grid.SetRow(pButton, _grid.RowDefinitions.Count - 1);
            _grid.Children.Add(pButton);

            pButton.assignButtonClickEventHandler(buttonClickEventHandler);
            _buttonViews.Add(pButton, pView);
        }

        public void reset()
        {
            foreach (ButtonExeliqo b in _buttonViews.Keys)
            {
                b.unlockButtonState();
            }
        }

        private void buttonClickEventHandler(object sender, EventArgs e)
        {
            ButtonExeliqo button = sender as ButtonExeliqo;

            // A sender that is not a ButtonExeliqo is ignored.
            if (button != null)
            {
                // Only the clicked button stays marked.
                reset();
                // Every button wired to this handler is registered in addButton, so the lookup
                // finds it; a button that is not registered would make the indexer throw
                // KeyNotFoundException.
                _controller.loadView(_buttonViews[button]);
                button.notifyButtonClickEventHandled();
            }
        }
    }
}
