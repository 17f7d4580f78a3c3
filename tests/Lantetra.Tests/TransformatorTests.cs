using lantetra.lib.factory;
using Xunit;

public class TransformatorTests
{
    [Fact]
    public void TemperatureTransformatorShiftsBy25AndClampsBackTransformAtZero()
    {
        var t = TransformatorFactory.produceTransformator(2u);
        double v = 60;
        t.transform(ref v);
        Assert.Equal(35, v);
        v = -30;
        t.backTransform(ref v);
        Assert.Equal(0, v);
    }
}
