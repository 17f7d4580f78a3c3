/************************************************************************
 ** this file is used to store specific color calculations
 */
using System;


namespace lantetra.lib.color_metric
{
    /// <summary>
    /// Stateless color calculations on CIE 1931 xy chromaticity values.
    /// </summary>
    static class ColorMetric
    {

        /// <summary>
        /// this function conversion color temperatur to mired
        /// mired is color temperatur displaied in scale 1.000.000/KELVIN
        /// </summary>
        /// <param name="pTemperature">in kelvin</param>
        /// <returns>color temperatur in mired</returns>
        public static double toMired( double pTemperature )
        {
            // Example: 4000 K gives 250 mired; a temperature of 0 gives positive infinity rather
            // than an exception, because this is double division.
            return 1000000 / pTemperature;
        }


        public static double cieU( double pX, double pY )
        {
            double
                denominator;

            // Converts CIE 1931 x,y to CIE 1960 u; for x=0.3127, y=0.3290 the denominator is
            // 6.3226 and u is about 0.1978.
            denominator = ( -2 * pX ) + (12 * pY) + 3;

            return ( 4 * pX ) / denominator;
        }


        public static double cieV( double pX, double pY )
        {
            double
                denominator;

            // Same denominator as cieU; for the same point v is 1.974 / 6.3226, about 0.3122.
            denominator = ( -2 * pX ) + ( 12 * pY ) + 3;

            return ( 6*pY ) / denominator;
        }


        public static double[] mixColors( double pCoeff_w, double pCoeff_c,
            double pX_w, double pY_w, double pPhi_w,
            double pX_c, double pY_c, double pPhi_c )
        {
            double[]
                returnValue = null;

            try
            {
                double
                x_w, y_w, z_w;

                double
                x_c, y_c, z_c;

                // warm white channel
                x_w = ( pX_w / pY_w ) * pPhi_w;
                y_w = pPhi_w;
                // Each channel's xy chromaticity and flux pPhi become XYZ tristimulus values: X =
                // x/y·Φ, Y = Φ, Z = (1−x−y)/y·Φ.
                z_w = ( ( 1.0 - pX_w - pY_w ) / pY_w ) * pPhi_w;

                // cold white channel
                x_c = ( pX_c / pY_c ) * pPhi_c;
                y_c = pPhi_c;
                z_c = ( ( 1.0 - pX_c - pY_c ) / pY_c ) * pPhi_c;

                // channel mixer: does wonder ^_^
                double x = ( (pCoeff_w * x_w) + (pCoeff_c * x_c) )
                    / ( (pCoeff_w * (x_w + y_w + z_w) ) + ( pCoeff_c * (x_c + y_c + z_c) ) );
                // The weighted XYZ sums of both channels are normalised back to xy, so the mixed
                // point lies on the line between the two channel points.
                double y = ( ( pCoeff_w * y_w ) + ( pCoeff_c * y_c ) )
                    / ( ( pCoeff_w * ( x_w + y_w + z_w ) ) + ( pCoeff_c * ( x_c + y_c + z_c ) ) );

                // A zero pY or a zero total weight produces NaN or infinity; throwing here routes
                // that case to the catch, which leaves the result null.
                if( Double.IsNaN( x ) || Double.IsNaN( y ) || Double.IsInfinity( x ) || Double.IsInfinity( y ) )
                    throw new DivideByZeroException( );

                returnValue = new double[ 2 ] { x, y };
            }
            catch( Exception )
            {
            }

            // Null means the mix could not be computed, so callers must check for it.
            return returnValue;
        }
    }
}
