/*
 * Resource-text label; the inner rectangle runs opposite to the outer one, so under the F1 nonzero
 * fill it is left hollow.
 */
namespace lantetra.uc.button
{
    class ButtonChannel_Parallel : ButtonExeliqo
    {
        public ButtonChannel_Parallel()
        {
            TextBlock_ButtonName.Text = lantetra.Properties.Resources.Button_ChannelParallel;

            // Two output bars joined at both ends.
            addPath("F1 M 6,3 L 18,3 L 18,21 L 6,21 Z M 10,7 L 10,17 L 14,17 L 14,7 Z");
        }
    }
}
