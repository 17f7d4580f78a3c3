/*
 * Labels a ButtonExeliqo from the Button_Monitor resource and draws a start triangle beside a stop
 * square as two subpaths.
 */
namespace lantetra.uc.button
{
    class ButtonStartStopMonitoring : ButtonExeliqo
    {
        public ButtonStartStopMonitoring()
        {
            TextBlock_ButtonName.Text = lantetra.Properties.Resources.Button_Monitor;

            // Start triangle beside a stop square.
            addPath("F1 M 2,4 L 11,12 L 2,20 Z M 14,5 L 22,5 L 22,19 L 14,19 Z");
        }
    }
}
