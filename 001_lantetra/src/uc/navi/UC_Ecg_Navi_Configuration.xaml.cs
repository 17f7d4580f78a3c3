/*
 * Builds a single-column navigation list with one button for each child configuration group of the
 * given parent group, and turns a click on one of those buttons into loading the configuration
 * view for that group. The constructor stores the controller before init runs, because init
 * queries it for the groups. Each button carries its group ID in its Tag. The click handler reads
 * that Tag back and passes it on as the "cfgGroupId" parameter.
 */
using lantetra.lib.controller;
using lantetra.lib.enums;
using lantetra.lib.ecg_configuration_group;
using lantetra.lib.exception;
using _velrobex.lib.parameter;
using lantetra.lib.grid_manager;
using lantetra.lib.factory;

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using lantetra.uc.button;
using System.Diagnostics.CodeAnalysis;

namespace lantetra.uc.navi
{
    /// <summary>
    /// Interaction logic for UC_Ecg_Navi_Configuration.xaml
    /// </summary>
    public partial class Uc_Ecg_Navi_Configuration : UserControl
    {
        private EcgController _controller = null;
        private List<ButtonExeliqo> _buttonList = new List<ButtonExeliqo>();

        /// <summary>
        ///   Initializes a new instance of the <see cref="Uc_Ecg_Navi_Configuration">Uc_Ecg_Navi_Configuration</see> class.
        /// </summary>
        /// <param name="pController">EcgController instance</param>
        public Uc_Ecg_Navi_Configuration(EcgController pController, uint pParentGroupId)
        {
            InitializeComponent();
            this._controller = pController;
            this.init(pParentGroupId);
        }

        /// <summary>
        ///   Initializes this instance.
        /// </summary>
        private void init(uint pParentGroupId)
        {
            List<EcgConfigurationGroup> list = this._controller.getConfigurationGroups((int)pParentGroupId);

            // A null list leaves the grid empty, with no buttons and no rows added.
            if (list != null)
            {
                int row = 0;
                ButtonExeliqo button = null;
                ExeliqoButtonFactory buttonFactory = new ExeliqoButtonFactory();

                foreach (EcgConfigurationGroup configurationGroup in list)
                {
                    // paint button depending on produced group
                    button = buttonFactory.produceButton(configurationGroup.ResourceSymbol);

                    // Groups for which the factory returns no button are skipped without using up
                    // grid rows, so the remaining buttons stay packed together.
                    if (button != null)
                    {
                        // Each kept button adds a 50-unit row for itself and a 3-unit spacer row
                        // after it, so buttons sit in rows 0, 2, 4 and so on; with three buttons
                        // the grid ends with six rows.
                        GridManager.addRow(this.mygrid, 50);
                        GridManager.addRow(this.mygrid, 3.0);

                        button.assignButtonClickEventHandler(this.button_Click);
                        button.Button_Exeliqo.Tag = configurationGroup.ID;
                        Grid.SetColumn(button, 0);
                        Grid.SetRow(button, row);
                        this.mygrid.Children.Add(button);
                        this._buttonList.Add(button);

                        row += 2;
                    }
                }
            }
        }

        /// <summary>
        ///   Handles the OnClick event of the button control.
        /// </summary>
        /// <param name="sender">Sender object: must be of type <see cref="ButtonExeliqo">ButtonExeliqo</see>.</param>
        /// <param name="e">The <see cref="EventArgs">EventArgs</see> instance containing the event data.</param>
        private void button_Click(object sender, EventArgs e)
        {
            if (this._controller != null)
            {
                if(sender is ButtonExeliqo)
                {
                    // Every button in the list is unlocked before the view is loaded, so a button
                    // clicked earlier is released when another one is clicked.
                    foreach (ButtonExeliqo b in this._buttonList)
                    {
                        b.unlockButtonState();
                    }

                    ButtonExeliqo eb = (sender as ButtonExeliqo);

                    List<Parameter> parameterList = new List<Parameter>();
                    // The Tag set in init holds the group ID, and it is passed on unchanged as the
                    // parameter value.
                    parameterList.Add(new Parameter("cfgGroupId", eb.Button_Exeliqo.Tag));
                    this._controller.loadView(View.VIEW_ECG_CFG, parameterList);
                    eb.notifyButtonClickEventHandled(); 
                }
            }
        }
    }
}
