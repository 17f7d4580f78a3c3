namespace lantetra.lib.interfaces
{
    public interface IDestructable
    {
        /// <summary>
        /// clean up it self
        /// </summary>
        void destruct( );
    }
}
