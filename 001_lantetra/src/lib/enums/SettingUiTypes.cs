/*
 * UI control kinds for settings; numbering starts at 1, so a zero value matches no member.
 */
namespace lantetra.lib.enums
{
    enum SettingUiTypes
    {
        CHECKBOX = 1,
        SLIDER,
        PASSWORD,
        PARAMETER_PROTECTION,
        RADIO,
        GRAPH_TEMPERATURE,
        GRAPH_CLO,
        SLIDER_DC_DETECTION,
        CHECKBOX_DC_DETECTION,
        /// <summary>
        /// Value 10 is skipped, because the implicit sequence above ends at 9.
        /// </summary>
        SLIDER_CURRENT_SLAVE = 11,
        DT8 = 12,
        GRAPH_DETECT_AND_REACT = 13,
        COMBOBOX = 14,
        GRAPH_DIMMING_METHOD = 15
    }
}
