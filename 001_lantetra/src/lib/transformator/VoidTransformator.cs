using lantetra.lib.interfaces;

namespace lantetra.lib.transformator
{
    /// <summary>
    /// Identity conversion: both directions leave the value unchanged.
    /// </summary>
    class VoidTransformator : ITransformator
    {
        public void backTransform(ref double pValue)
        {
            //nothing to do
        }

        public void transform(ref double pValue)
        {
            //nothing to do
        }

        public void backTransform(ref int pValue)
        {
            //nothing to do
        }

        public void transform(ref int pValue)
        {
            //nothing to do
        }
    }
}
