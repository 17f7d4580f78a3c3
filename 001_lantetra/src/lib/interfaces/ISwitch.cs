/*
 * On/off contract with a state query and a toggle.
 */
namespace lantetra.lib.interfaces
{
    public interface ISwitch
    {
        bool isOn( );
        void on( );
        void off( );
        void toggle( );
    }
}
