namespace lantetra.lib.ecg_configuration_default_value
{
    /// <summary>
    /// Row of exeliqo_ecg_configuration_default_values: one default byte of a setting. ValueOrder 0
    /// is the least significant byte. Property names are the column aliases of the queries.
    /// </summary>
    public class EcgConfigurationDefaultValue
    {
        public uint ID { get; set; }
        public uint RelDevicesMemoryBankLocationsId { get; set; }
        public byte Value { get; set; }
        public uint ValueOrder { get; set; }
    }
}
