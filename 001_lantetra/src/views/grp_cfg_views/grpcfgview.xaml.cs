/*
 * Builds the settings page for one parameter group. It asks the controller for the group's default
 * settings and, for each visible one, creates a sub view chosen by the setting's UI type id and,
 * for several types, by the device's ECG type id. Views for single settings receive that setting's
 * memory bank number, offset and length and read their own data from the shared controller; graph
 * and DT8 views take only the controller. Views are stacked in the order the settings come back,
 * and destruct and initialize are forwarded to each child that implements the matching interface.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using lantetra.lib.controller;
using lantetra.lib.enums;
using lantetra.lib.factory;
using lantetra.lib.interfaces;
using lantetra.lib.ecg_setting;
using lantetra.lib.transformator;
using lantetra.parameterization.sub_cfg_views;
using lantetra.views.sub_cfg_views;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace lantetra.views.grp_cfg_views
{
    /// <summary>
    /// Interaction logic for GrpCfgView.xaml
    /// </summary>
    public partial class GrpCfgView : UserControl, IDestructable, IInitializable
    {
        /// <summary>
        /// The same controller instance is handed to every sub view this page creates.
        /// </summary>
        private EcgController _controller = null;

        public GrpCfgView(EcgController pController, uint pGroupId)
        {
            InitializeComponent();
            _controller = pController;
            // The whole page is built once, in the constructor; nothing here adds or removes views
            // later.
            init(pGroupId);

        }

        private void init(uint pGroupId)
        {
            // The order of this list decides the top-to-bottom order of the views on the page.
            List<EcgSetting> lEcgSettingList = _controller.getEcgDefaultSettingsByGroupId(pGroupId);
            // Read once and reused by every nested switch below that picks a variant per ECG type.
            uint lEcgTypeId = _controller.getEcgTypeId();

            foreach (EcgSetting lEcgSetting in lEcgSettingList)
            {
                // Null entries and hidden settings get no view at all.
                if (lEcgSetting != null && !lEcgSetting.Hidden)
                {
                    // A UI type id that matches no case adds nothing, and so does an ECG type id
                    // missing from a nested switch.
                    switch (lEcgSetting.SettingUiTypeId)
                    {
                        case (uint)SettingUiTypes.CHECKBOX:
                            addSubCfgView(new SubConfigView_CheckBox(_controller, lEcgSetting.MemBnkNum, lEcgSetting.DataOffset, lEcgSetting.DataLen));
                            break;

                        case (uint)SettingUiTypes.SLIDER:
                            addSubCfgView(new SubConfigView_Slider(_controller, lEcgSetting.MemBnkNum, lEcgSetting.DataOffset, lEcgSetting.DataLen));                                        
                            break;

                        case (uint)SettingUiTypes.COMBOBOX:
                            // The controller decides, from the setting's address, whether the
                            // combo box gets the activatable variant or the plain one.
                            if(_controller.isActivatableUiElement(lEcgSetting.MemBnkNum, lEcgSetting.DataOffset, lEcgSetting.DataLen))
                            {
                                addSubCfgView(new SubConfigView_ComboBox_Activatable(_controller, lEcgSetting.MemBnkNum, lEcgSetting.DataOffset, lEcgSetting.DataLen));
                            }
                            else { 
                                addSubCfgView(new SubConfigView_ComboBox(_controller, lEcgSetting.MemBnkNum, lEcgSetting.DataOffset, lEcgSetting.DataLen));
                            }
                            break;

                        case (uint)SettingUiTypes.SLIDER_CURRENT_SLAVE:
                            addSubCfgView(new SubConfigView_Slider_OutputCurrent_Slave_C(_controller, lEcgSetting.MemBnkNum, lEcgSetting.DataOffset, lEcgSetting.DataLen));
                            break;

                        case (uint)SettingUiTypes.SLIDER_DC_DETECTION:
                            // Types C and D share the C view; any other type id gets no DC
                            // detection slider.
                            switch (lEcgTypeId)
                            {
                                case (uint)EcgType.A:
                                    addSubCfgView(new SubConfigView_Slider_DcDetection_A(_controller, lEcgSetting.MemBnkNum, lEcgSetting.DataOffset, lEcgSetting.DataLen));
                                    break;
                                case (uint)EcgType.B:
                                    addSubCfgView(new SubConfigView_Slider_DcDetection_B(_controller, lEcgSetting.MemBnkNum, lEcgSetting.DataOffset, lEcgSetting.DataLen));
                                    break;
                                case (uint)EcgType.C:
                                case (uint)EcgType.D:
                                    addSubCfgView(new SubConfigView_Slider_DcDetection_C(_controller, lEcgSetting.MemBnkNum, lEcgSetting.DataOffset, lEcgSetting.DataLen));
                                    break;
                                case (uint)EcgType.E:
                                    addSubCfgView(new SubConfigView_Slider_DcDetection_E(_controller, lEcgSetting.MemBnkNum, lEcgSetting.DataOffset, lEcgSetting.DataLen));
                                    break;
                                case (uint)EcgType.F:
                                    addSubCfgView(new SubConfigView_Slider_DcDetection_F(_controller, lEcgSetting.MemBnkNum, lEcgSetting.DataOffset, lEcgSetting.DataLen));
                                    break;
                            }
                            break;

                        case (uint)SettingUiTypes.CHECKBOX_DC_DETECTION:
                            // Only types A, B and F have a checkbox variant; for C, D and E no
                            // view is added.
                            switch (lEcgTypeId)
                            {
                                case (uint)EcgType.A:
                                    addSubCfgView(new SubConfigView_Checkbox_DcDetection_A(_controller, lEcgSetting.MemBnkNum, lEcgSetting.DataOffset, lEcgSetting.DataLen));
                                    break;
                                case (uint)EcgType.B:
                                    addSubCfgView(new SubConfigView_Checkbox_DcDetection_B(_controller, lEcgSetting.MemBnkNum, lEcgSetting.DataOffset, lEcgSetting.DataLen));
                                    break;
                                case (uint)EcgType.F:
                                    addSubCfgView(new SubConfigView_Checkbox_DcDetection_F(_controller, lEcgSetting.MemBnkNum, lEcgSetting.DataOffset, lEcgSetting.DataLen));
                                    break;                                
                            }
                            break;

                        case (uint)SettingUiTypes.PASSWORD:
                            addSubCfgView(new SubConfigView_Password(_controller, lEcgSetting.MemBnkNum, lEcgSetting.DataOffset, lEcgSetting.DataLen));
                            break;

                        case (uint)SettingUiTypes.PARAMETER_PROTECTION:
                            addSubCfgView(new SubConfigView_ParameterProtection(_controller, lEcgSetting.MemBnkNum, lEcgSetting.DataOffset, lEcgSetting.DataLen));
                            break;

                        case (uint)SettingUiTypes.RADIO:
                            addSubCfgView(new SubConfigView_RadioButton(_controller, lEcgSetting.MemBnkNum, lEcgSetting.DataOffset, lEcgSetting.DataLen));
                            break;

                        case (uint)SettingUiTypes.GRAPH_DIMMING_METHOD:
                            // Only type C gets a dimming method view; every other type shows
                            // nothing for this setting.
                            switch (lEcgTypeId)
                            {
                                case (uint)EcgType.C:
                                    addSubCfgView(new SubConfigView_DimmingMethod(_controller));
                                    break;
                            }
                            break;

                        case (uint)SettingUiTypes.GRAPH_TEMPERATURE:
                            // Types C and D share the C graph, and type E has no temperature
                            // graph.
                            switch (lEcgTypeId)
                            {
                                case (uint)EcgType.A:
                                    addSubCfgView(new SubConfigView_2DGraph_Temperature_A(_controller));
                                    break;
                                case (uint)EcgType.B:
                                    addSubCfgView(new SubConfigView_2DGraph_Temperature_B(_controller));
                                    break;
                                case (uint)EcgType.C:
                                case (uint)EcgType.D:
                                    addSubCfgView(new SubConfigView_2DGraph_Temperature_C(_controller));
                                    break;
                                case (uint)EcgType.F:
                                    addSubCfgView(new SubConfigView_2DGraph_Temperature_F(_controller));
                                    break;
                            }
                            break;

                        case (uint)SettingUiTypes.GRAPH_DETECT_AND_REACT:
                            // This graph exists only for types C and D, which share one view.
                            switch (lEcgTypeId)
                            {
                                case (uint)EcgType.C:
                                case (uint)EcgType.D:                                    
                                    addSubCfgView(new SubConfigView_2DGraph_Detect_And_React_C(_controller));
                                    break;
                            }
                            break;

                        case (uint)SettingUiTypes.GRAPH_CLO:
                            // Each of the types A to F listed here has its own view, except that D
                            // reuses the C view; each view sets its own fixed memory address in
                            // its init.
                            switch (lEcgTypeId)
                            {
                                case (uint)EcgType.A:
                                    addSubCfgView(new SubConfigView_2DGraph_LedDegradation_A(_controller));
                                    break;
                                case (uint)EcgType.B:
                                    addSubCfgView(new SubConfigView_2DGraph_LedDegradation_B(_controller));
                                    break;
                                case (uint)EcgType.C:
                                case (uint)EcgType.D:
                                    addSubCfgView(new SubConfigView_2DGraph_LedDegradation_C(_controller));
                                    break;
                                case (uint)EcgType.E:
                                    addSubCfgView(new SubConfigView_2DGraph_LedDegradation_E(_controller));
                                    break;
                                case (uint)EcgType.F:
                                    addSubCfgView(new SubConfigView_2DGraph_LedDegradation_F(_controller));
                                    break;
                            }
                            break;

                        //DT8
                        case (uint)SettingUiTypes.DT8:
                            switch (lEcgTypeId)
                            {                               
                                // The only branch is default, so every ECG type id gets the same
                                // DT8 view.
                                default:
                                    addSubCfgView(new SubConfigView_DeviceType8(_controller));
                                    break;
                            }
                            break;
                    }
                }
            }
        }

        #region sub_view-handling
        /// <summary>
        /// A null view is ignored. StackPanel shows its children in the order they are added.
        /// </summary>
        public void addSubCfgView(UserControl pView)
        {
            if (pView != null)
            {
                GrpCfgView_StackPanel.Children.Add(pView);
            }
        }
        #endregion

        #region interfaces
        /// <summary>
        /// Only forwards the call; the children stay in the panel.
        /// </summary>
        public void destruct()
        {
            foreach (UIElement lUiElement in GrpCfgView_StackPanel.Children)
            {
                if (lUiElement is IDestructable)
                {
                    (lUiElement as IDestructable).destruct();
                }
            }
        }

        /// <summary>
        /// Forwards the call to each child that implements IInitializable, so this page can itself
        /// be treated as IInitializable.
        /// </summary>
        public void initialize()
        {
            foreach (UIElement lUiElement in GrpCfgView_StackPanel.Children)
            {
                if (lUiElement is IInitializable)
                {
                    (lUiElement as IInitializable).initialize();
                }
            }
        }
        #endregion
    }
}
