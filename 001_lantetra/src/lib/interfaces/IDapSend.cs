namespace lantetra.lib.interfaces
{
    public interface IDapSend
    {
        /// <summary>
        /// Send or resend the data from a dap to the database.
        /// </summary>
        void dapSend( );
    }
}
