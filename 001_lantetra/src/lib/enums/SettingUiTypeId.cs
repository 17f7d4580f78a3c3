namespace lantetra.lib.enums
{
    /// <summary>
    /// How ProjectOverview prints a setting, keyed by the SettingUiTypes value the database holds
    /// for it. Password and parameter protection are printed apart, graphs not at all.
    /// </summary>
    enum SettingUiTypeId
    {
        SETTING_UI_TYPE_ONOFF = (int)SettingUiTypes.CHECKBOX,
        SETTING_UI_TYPE_NUMERIC = (int)SettingUiTypes.SLIDER,
        SETTING_UI_TYPE_RADIO = (int)SettingUiTypes.RADIO,
        SETTING_UI_TYPE_OPTION_NUMERIC = (int)SettingUiTypes.SLIDER_DC_DETECTION,
        SETTING_UI_TYPE_ONOFF_NUMERIC = (int)SettingUiTypes.CHECKBOX_DC_DETECTION,
        SETTING_UI_TYPE_CHARACTER = (int)SettingUiTypes.SLIDER_CURRENT_SLAVE,
        SETTING_UI_TYPE_DROPDOWN = (int)SettingUiTypes.COMBOBOX
    }
}
