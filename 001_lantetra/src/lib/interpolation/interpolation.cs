/*
 * Linear interpolation over paired sample arrays; it returns NaN when either array is null or the
 * two lengths differ.
 */
namespace lantetra.lib.interpolation
{
  static class Interpolation
  {
    public static double interpolateLinear(double[] pRangeX, double[] pRangeY, double pX)
    {
      double _y = double.NaN;

      if (pRangeX != null && pRangeY != null)
      {
        if (pRangeX.Length == pRangeY.Length)
        {
          int _length = pRangeX.Length;
          int _indexOfLowerX = 0;
          double _lowerX = double.NaN;
          int _indexOfHigherX = 0;
          double _higherX = double.NaN;

          // The arrays need not be sorted: the loop keeps the largest x not above pX as the lower
          // point and the smallest x above pX as the higher point, and on duplicate x values the
          // first index wins.
          for (int i = 0; i < _length; i++)
          {
            if (pX >= pRangeX[i])
            {
              if (double.IsNaN(_lowerX) || pRangeX[i] > _lowerX)
              {
                _lowerX = pRangeX[i];
                _indexOfLowerX = i;
              }
              else
              {
                //keep last x
              }
            }
            else
            {
              if (double.IsNaN(_higherX) || pRangeX[i] < _higherX)
              {
                _higherX = pRangeX[i];
                _indexOfHigherX = i;
              }
              else
              {
                //keep last x
              }
            }
          }

          // For example, X {0, 10, 20}, Y {0, 100, 400} and pX 15 pick indexes 1 and 2, so q = 300
          // / 10 = 30, m = 400 - 600 = -200 and y = 450 - 200 = 250.
          if (!(double.IsNaN(_indexOfHigherX) || double.IsNaN(_indexOfLowerX)))
          {
            // y = q*x + m
            double _q = (pRangeY[_indexOfHigherX] - pRangeY[_indexOfLowerX]) / (pRangeX[_indexOfHigherX] - pRangeX[_indexOfLowerX]);
            double _m = pRangeY[_indexOfHigherX] - _q * pRangeX[_indexOfHigherX];
            _y = (_q * pX) + _m;
          }
        }
        else
        {
          //different array length. return NaN
        }
      }
      else
      {
        //a range is null. return NaN
      }

      return _y;
    }
  }
}
