namespace lantetra.lib.ecg_configuration_min_max_value
{
    /// <summary>
    /// Row of exeliqo_ecg_configuration_min_max_values: the range of a setting. Property names are
    /// the column aliases of the queries.
    /// </summary>
    public class EcgConfigurationMinMaxValue
    {
        public uint RelDevicesMemoryBankLocationsId { get; set; }
        public int MinValue { get; set; }
        public int MaxValue { get; set; }
    }
}
