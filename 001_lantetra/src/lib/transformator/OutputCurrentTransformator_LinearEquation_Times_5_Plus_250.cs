/*
 * Maps a value x to 5x + 250 and back with (x − 250) / 5, rounding in both directions.
 */
using lantetra.lib.interfaces;
using System;

namespace lantetra.lib.transformator
{
    class OutputCurrentTransformator_LinearEquation_Times_5_Plus_250 : lantetra.lib.interfaces.ITransformator
    {
        /// <summary>
        /// Transform a value
        /// </summary>
        /// <param name="pValue"></param>
        public void transform(ref double pValue)
        {
            // Example: 10 gives 300.
            pValue = Math.Round((double)5 * pValue + (double)250);
        }

        public void backTransform(ref double pValue)
        {
            // Example: 300 returns to 10, but 252 gives 0.4, rounded to 0, so values between steps
            // of 5 are not restored exactly.
            pValue = Math.Round((pValue - 250) / 5);
        }

        /// <summary>
        /// Transform an integer value
        /// </summary>
        /// <param name="pValue"></param>
        public void transform(ref int pValue)
        {
            pValue = (int)Math.Round((double)5 * (double)pValue + (double)250);
        }

        public void backTransform(ref int pValue)
        {
            pValue = (int)Math.Round((double)(pValue - 250) / 5);
        }
    }
}
