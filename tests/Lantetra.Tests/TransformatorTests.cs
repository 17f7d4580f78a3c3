/*
 * Checks the transformator built for 2u: transform subtracts 25, and a back-transform below zero
 * gives 0.
 */
using lantetra.lib.factory;
using Xunit;

namespace Lantetra.Tests
{
    public class TransformatorTests
    {
        [Fact]
        public void temperatureTransformatorShiftsBy25AndClampsBackTransformAtZero()
        {
            var t = TransformatorFactory.produceTransformator(2u);
            double v = 60;
            t.transform(ref v);
            Assert.Equal(35, v);
            // Back-transforming -30 by 25 would give -5; the test expects 0 instead.
            v = -30;
            t.backTransform(ref v);
            Assert.Equal(0, v);
        }
    }
}
