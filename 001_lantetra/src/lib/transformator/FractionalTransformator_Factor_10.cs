using lantetra.lib.interfaces;
using System;

namespace lantetra.lib.transformator
{
    /// <summary>
    /// Represents a transformation by a factor of 10
    /// </summary>
    class FractionalTransformator_Factor_10 : ITransformator
    {
        /// <summary>
        /// Transform a value
        /// </summary>
        /// <param name="pValue"></param>
        public void transform(ref double pValue)
        {
            // Not rounded, e.g. 235 becomes 23.5.
            pValue = (pValue / 10);
        }

        
        public void backTransform(ref double pValue)
        {
            pValue = pValue * 10;
        }

        /// <summary>
        /// Transform an integer value
        /// </summary>
        /// <param name="pValue"></param>
        public void transform(ref int pValue)
        {
            // Math.Round rounds halves to even, so 25 becomes 2 and 35 becomes 4.
            pValue = (int)Math.Round(pValue / (double)10);
        }
        
        public void backTransform(ref int pValue)
        {
            pValue = (int)Math.Round((double)pValue * 10);
        }
    }
}
