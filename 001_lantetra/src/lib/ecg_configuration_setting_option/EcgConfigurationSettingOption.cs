namespace lantetra.lib.ecg_configuration_setting_option
{
    /// <summary>
    /// Row of exeliqo_setting_options: one option of a combo box or radio setting. Property names
    /// are the column aliases of the queries.
    /// </summary>
    public class EcgConfigurationSettingOption
    {
        public uint RelDevicesMemoryBankLocationsId { get; set; }
        public string ResourceSymbol { get; set; } = string.Empty;
        public int Value { get; set; }
        public uint OptionOrder { get; set; }
    }
}
