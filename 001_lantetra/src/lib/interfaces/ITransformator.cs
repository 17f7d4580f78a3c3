namespace lantetra.lib.interfaces
{
    public interface ITransformator
    {
        /// <summary>
        /// Consumer  =>  Counterparty
        /// </summary>
        /// <param name="pValue"></param>
        void transform( ref double pValue );

        /// <summary>
        /// Counterparty  =>  Consumer
        /// </summary>
        /// <param name="pValue"></param>
        void backTransform( ref double pValue );

        /// <summary>
        /// The int overloads mirror the double pair: transform goes from consumer to counterparty,
        /// backTransform the reverse.
        /// </summary>
        void transform( ref int pValue );
        void backTransform( ref int pValue );
    }
}
