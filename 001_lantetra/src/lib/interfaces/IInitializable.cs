namespace lantetra.lib.interfaces
{
    public interface IInitializable
    {
        /// <summary>
        /// initializes the whole object
        /// every class which wants to participate at the automatic-initializer has to implement this iterface
        /// </summary>
        void initialize( );
    }
}
