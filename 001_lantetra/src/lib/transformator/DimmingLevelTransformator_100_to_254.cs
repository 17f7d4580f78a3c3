/*
 * Converts dimming levels between a 0–254 range and a 0–100 percent scale using Math.Round, which
 * by default breaks ties toward the even value.
 */
using System;
using System.Linq;
using lantetra.lib.interfaces;
using lantetra.lib.enums;

namespace lantetra.lib.transformator
{
    /// <summary>
    /// Represents a transformation from 0-254 to 0-100
    /// </summary>
    class DimmingLevelTransformator_100_to_254 : ITransformator
    {
        public void transform(ref double pValue)
        {
                pValue = Math.Round(pValue * 100 / 254);
        }

        public void backTransform(ref double pValue)
        {
                // Example: 50 gives 127 and 100 gives 254; inputs above 100 or below 0 land
                // outside 0–254 and are clamped below.
                pValue = Math.Round(pValue * 254 / 100);

            //Secure against Overflow
            if (pValue < 0)
            {
                pValue = 0;
            }
            else if(pValue > 254)
            {
                pValue = 254;
            }
            else
            {
                //nothing to do
            }
        }

        public void transform(ref int pValue)
        {
                // Casting to double avoids integer division: 200 gives 78.74, rounded to 79, where
                // int division would give 78.
                pValue = (int)Math.Round((double)pValue * 100 / 254);
        }

        public void backTransform(ref int pValue)
        {
                pValue = (int)Math.Round((double)pValue * 254 / 100);

            //Secure against Overflow
            if (pValue < 0)
            {
                pValue = 0;
            }
            else if(pValue > 254)
            {
                pValue = 254;
            }
            else
            {
                //nothing to do
            }
        }
    }
}
