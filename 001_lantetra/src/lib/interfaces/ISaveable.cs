/*
 * save reports success as a bool; implementers decide what false means.
 */
namespace lantetra.lib.interfaces
{
    public interface ISaveable
    {
        bool save( );
    }
}
