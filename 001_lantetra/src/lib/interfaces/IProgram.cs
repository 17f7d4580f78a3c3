namespace lantetra.lib.interfaces
{
    public interface IProgram
    {
        /// <summary>
        /// execute the programming process
        /// </summary>
        /// <param name="pAddress">the address to programm</param>
        void execute( byte pAddress );
    }
}
