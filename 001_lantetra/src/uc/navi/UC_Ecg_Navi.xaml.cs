using lantetra.lib.controller;
using lantetra.lib.grid_manager;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using lantetra.lib.enums;
using lantetra.uc.button;

namespace lantetra.uc.navi
{
    /// <summary>
    /// Interaction logic for UC_Ecg_Navi.xaml
    /// </summary>
    public partial class Uc_Ecg_Navi : System.Windows.Controls.UserControl
    {
        protected EcgController _controller = null;
        protected List<ButtonExeliqo> _buttonList = new List<ButtonExeliqo>();

        /// <summary>
        ///   Initializes a new instance of the <see cref="Uc_Ecg_Navi">Uc_Ecg_Navi</see> class.
        /// </summary>
        /// <param name="pController"></param>
        public Uc_Ecg_Navi(EcgController pController)
        {
            InitializeComponent();
            this._controller = pController;
        }

        /// <summary>
        /// pRow must increase by 2 per call starting at 0, because each call after the first adds a
        /// 3 px spacer plus a 50 px row; for example the third call uses row 4.
        /// </summary>
        protected void addButton(ButtonExeliqo pButton, int pRow, int pColumn)
        {
            // row
            if (pRow > 0)
            {
                GridManager.addRow(this.Grid_Navi, 3.0);
            }

            // place button in next row
            GridManager.addRow(this.Grid_Navi, 50.0);
            Grid.SetColumn(pButton, pColumn);
            Grid.SetRow(pButton, pRow);
            this.Grid_Navi.Children.Add(pButton);

            // Every added button shares one handler; subclasses tell the buttons apart in
            // handleClickEvent.
            pButton.assignButtonClickEventHandler(this.buttonClickEventHandler);
            this._buttonList.Add(pButton);
        }

        public void reset()
        {
            foreach (ButtonExeliqo b in _buttonList)
            {
                b.unlockButtonState();
            }
        }

        /// <summary>
        /// Handels a click event that is triggered by an control of type UserControl
        /// </summary>
        /// <param name="sender">Source of the sender event</param>
        protected virtual bool handleClickEvent(ButtonExeliqo sender)
        {
            // not implemented, must be overwritten by child class
            return false;
        }

        private void buttonClickEventHandler(object sender, EventArgs e)
        {
            if (this._controller != null)
            {
                if (sender is ButtonExeliqo)
                {
                    this.reset();
                    // A false return from the override, which the base class always returns,
                    // unlocks the clicked button again after notification, so actions that do not
                    // open a view leave no button highlighted.
                    Boolean lockButton = this.handleClickEvent(sender as ButtonExeliqo);
                    (sender as ButtonExeliqo).notifyButtonClickEventHandled();

                    if (lockButton == false)
                    {
                        (sender as ButtonExeliqo).unlockButtonState();
                    }
                }
            }
        }

        protected void button_FirmwareUpdate_Click(object sender, RoutedEventArgs e)
        {
            this._controller.loadView(View.VIEW_ECG_FW_UPDATE, null);
        }
    }
}
