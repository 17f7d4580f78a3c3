/*
 * Identifies screens: ECG views are numbered 1 to 10 and DALI views 11 to 18; VIEW_EMPTY is zero,
 * the default, which ButtonLink also uses.
 */
namespace lantetra.lib.enums
{
    public enum View
    {
        VIEW_EMPTY = 0,
        VIEW_ECG_CFG,
        VIEW_ECG_NEW_PROJECT,
        VIEW_ECG_OPEN,
        VIEW_ECG_MONITORING,
        VIEW_ECG_PROGRAMMING,
        VIEW_ECG_PROGRAMMING_SINGLE,
        VIEW_ECG_PROGRAMMING_INSTALLATION,
        VIEW_ECG_PROGRAMMING_FACTORY,
        VIEW_ECG_ENTRYPAGE,
        VIEW_ECG_FW_UPDATE,
        VIEW_DALI_ENTRYPAGE,
        VIEW_DALI_DESK,
        VIEW_DALI_SCAN_DALI,
        VIEW_DALI_DEVICE_REPORT,
        VIEW_DALI_ADDRESS,
        VIEW_DALI_DT8,
        VIEW_DALI_DALI_2,
        VIEW_DALI_MONITORING
    }
}
