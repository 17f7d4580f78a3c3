
namespace lantetra.lib.interfaces
{
    public interface ISprachUmschaltungEnglish
    {
        /// <summary>
        /// Sprache auf Englisch umschalten.
        /// </summary>
        void SprachUmschaltungEnglish( );
    }
}
