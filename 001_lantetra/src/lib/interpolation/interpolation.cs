namespace lantetra.lib.interpolation
{
  static class Interpolation
  {
    /// <summary>
    /// Returns NaN when either array is null or their lengths differ. Uses the nearest x at or
    /// below pX and the nearest x above it. For example, x {0,10} and y {0,100} with pX 4 gives 40.
    /// </summary>
    public static double interpolateLinear(double[] pRangeX, double[] pRangeY, double pX)
    {
      double _y = double.NaN;

      if (pRangeX != null && pRangeY != null)
      {
        if (pRangeX.Length == pRangeY.Length)
        {
          int _length = pRangeX.Length;
          int _indexHigher = 0;
          double _lowerX = double.NaN;
          int _indexLower = 0;
          double _higherX = double.NaN;

          for (int i = 0; i < _length; i++)
          {
            // The point names are swapped: _indexHigher holds the greatest x at or below pX, and
            // _indexLower holds the smallest x above it.
            if (pX >= pRangeX[i])
            {
              if (double.IsNaN(_lowerX) || pRangeX[i] > _lowerX)
              {
                _lowerX = pRangeX[i];
                _indexHigher = i;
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
                _indexLower = i;
              }
              else
              {
                //keep last x
              }
            }
          }

          // Both indices start at 0 and are never NaN, so this check always passes. When pX lies
          // outside the range, the line goes through the edge point and index 0. If the two points
          // are the same, the division gives NaN or Infinity.
          if (!(double.IsNaN(_indexLower) || double.IsNaN(_indexHigher)))
          {
            // y = q*x + m
            double _q = (pRangeY[_indexLower] - pRangeY[_indexHigher]) / (pRangeX[_indexLower] - pRangeX[_indexHigher]);
            double _m = pRangeY[_indexLower] - _q * pRangeX[_indexLower];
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
