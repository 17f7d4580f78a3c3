using System.Windows.Controls;
using lantetra.lib.controller;
using lantetra.lib.ecg_setting;
using lantetra.lib.enums;
using lantetra.parameterization.sub_cfg_views;

namespace lantetra.views.sub_cfg_views
{
    /// <summary>
    /// Editor of the DT8 (colour control) settings. Like the graph editors it covers a whole set
    /// of settings: every project setting of UI type DT8, hidden ones included, gets a slider. So
    /// the database shows one DT8 setting and hides the others.
    /// </summary>
    public class SubConfigView_DeviceType8 : UserControl
    {
        private EcgController _controller = null;

        public SubConfigView_DeviceType8(EcgController pController)
        {
            _controller = pController;

            StackPanel panel = new StackPanel();
            foreach (EcgSetting setting in _controller.getSettings())
            {
                if (setting.SettingUiTypeId == (uint)SettingUiTypes.DT8)
                {
                    panel.Children.Add(new SubConfigView_Slider(_controller, setting.MemBnkNum, setting.DataOffset, setting.DataLen));
                }
            }
            Content = panel;
        }
    }
}
