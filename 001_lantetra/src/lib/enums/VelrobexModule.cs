/*
 * Module identifiers with explicit values 0 to 4; MODULE_TEST_ECG is the default zero value.
 */
namespace lantetra.lib.enums
{
    public enum VelrobexModule
    {
        MODULE_TEST_ECG = 0,
        MODULE_ECG = 1,
        MODULE_LMS = 2,
        MODULE_HCL = 3,
        MODULE_DALI = 4
    }
}
