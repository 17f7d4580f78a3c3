/*
 * Rounds to the nearest whole number in both directions, with ties going to even; the int
 * overloads return their input unchanged because an int is already whole.
 */
using System;
using lantetra.lib.interfaces;

namespace lantetra.lib.transformator
{
    class RoundTransformator : ITransformator
    {
        public void backTransform(ref double pValue)
        {
            pValue = Math.Round(pValue);
        }

        public void transform(ref double pValue)
        {
            pValue = Math.Round(pValue);
        }

        public void backTransform(ref int pValue)
        {
            pValue = (int)Math.Round((double)pValue);
        }

        public void transform(ref int pValue)
        {
            pValue = (int)Math.Round((double)pValue);
        }
    }
}
