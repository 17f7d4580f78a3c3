/*
 * Scales raw values by 1000 / 2^15 (that is, 1000 / 32768) and back, rounding to whole numbers
 * each way.
 */
using lantetra.lib.interfaces;
using System;

namespace lantetra.lib.transformator
{
    class OutputCurrentTransformator_ToAmpere_Times_2_Power_15 : lantetra.lib.interfaces.ITransformator

    {
        /// <summary>
        /// Transform a value
        /// </summary>
        /// <param name="pValue"></param>
        public void transform(ref double pValue)
        {
            // Example: 32768 gives 1000, and 16384 gives 500.
            pValue = Math.Round(pValue * (double)1000 / Math.Pow((double)2, (double)15));
        }

        public void backTransform(ref double pValue)
        {
            // Round trips lose detail: 100 transforms to 3.05, rounded to 3, which comes back as
            // 98.3, rounded to 98.
            pValue = Math.Round(pValue * Math.Pow((double)2, (double)15) / (double)1000);
        }

        /// <summary>
        /// Transform an integer value
        /// </summary>
        /// <param name="pValue"></param>
        public void transform(ref int pValue)
        {
            pValue = (int)Math.Round((double)pValue * (double)1000 / Math.Pow((double)2, (double)15));
        }

        public void backTransform(ref int pValue)
        {
            pValue = (int)Math.Round((double)pValue * Math.Pow((double)2, (double)15) / (double)1000);
        }
    }
}
