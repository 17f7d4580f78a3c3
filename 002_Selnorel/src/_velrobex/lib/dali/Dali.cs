using System;
using System.Linq;

namespace _velrobex.lib.dali {
    /// <summary>
    /// This class implements a logarithmic dimming curve,
    /// which allows the conversion from light level (percentage) to DALI value.
    /// That means also a conversion DALI value to light level (percentage),
    /// when having input information from Velrobex light controlling device.
    /// </summary>
    public static class Dali {
        /// <summary>
        /// This class implements the dimming curve, which is a common requirement
        /// for DALI lighting control.
        /// </summary>
        public static class DimmingCurve {
            /// <summary>
            /// Log curve: 100 % gives (2 + 1) * 84.33 + 1 = 254, 0.1 % gives 1; 0 gives negative
            /// infinity, and the result is not rounded or clamped.
            /// </summary>
            public static double lightLevelToDaliLevel(double pLightLevel) {
                double lcReturnValue = ((System.Math.Log10(pLightLevel) + 1d) * 84.33333333333333d) + 1d;
                return lcReturnValue;
            }

            /// <summary>
            /// Inverse of lightLevelToDaliLevel: 254 gives 100, 1 gives 0.1.
            /// </summary>
            public static double daliLevelToLightLevel(double pDaliLevel) {
                double lcReturnValue = System.Math.Pow(10, ((pDaliLevel - 1) / 84.33333333333333d) - 1);
                return lcReturnValue;
            }
        }
    }
}
