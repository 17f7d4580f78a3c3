
namespace lantetra.lib.interfaces
{
    public interface ISprachUmschaltungDeutsch
    {
        /// <summary>
        /// Sprache auf Deutsch umschalten.
        /// </summary>
        void SprachUmschaltungDeutsch( );
    }
}
