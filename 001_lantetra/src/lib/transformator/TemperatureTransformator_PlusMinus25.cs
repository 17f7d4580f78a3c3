using lantetra.lib.interfaces;
using System;

namespace lantetra.lib.transformator
{
    /// <summary>
    /// Shifts values by 25: transform subtracts it, and backTransform adds it and floors the result
    /// at 0.
    /// </summary>
    class TemperatureTransformator_PlusMinus25 : lantetra.lib.interfaces.ITransformator
    {
        /// <summary>
        /// Transform a value
        /// </summary>
        /// <param name="pValue"></param>
        public void transform(ref double pValue)
        {
            pValue = pValue - 25;
        }

        public void backTransform(ref double pValue)
        {
            pValue = pValue + 25;

            // Example: -25 comes back as 0, and -30 would give -5, which is clamped to 0.
            if(pValue < 0)
            {
                pValue = 0;
            }
            else
            {
                //nothing to do
            }
        }

        /// <summary>
        /// Transform an integer value
        /// </summary>
        /// <param name="pValue"></param>
        public void transform(ref int pValue)
        {
            // Rounding an int has no effect, so this is a plain subtraction of 25.
            pValue = (int)Math.Round((double)pValue) - 25;
        }

        public void backTransform(ref int pValue)
        {
            pValue = (int)Math.Round((double)pValue) + 25;

            if (pValue < 0)
            {
                pValue = 0;
            }
            else
            {
                //nothing to do
            }
        }
    }
}
