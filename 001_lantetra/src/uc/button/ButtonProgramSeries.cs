/*
 * Labels a HelperButtonBig from resources and draws three 12x6 boxes, each shifted 4 units right
 * and 7 units down from the one before.
 */
namespace lantetra.uc.button
{
    class ButtonProgramSeries : HelperButtonBig
    {
        public ButtonProgramSeries()
        {
            TextBlock_ButtonName.Text = lantetra.Properties.Resources.Button_ProgramSeries;

            // Three stacked devices for a series.
            addPath("F1 M 2,2 L 14,2 L 14,8 L 2,8 Z M 6,9 L 18,9 L 18,15 L 6,15 Z M 10,16 L 22,16 L 22,22 L 10,22 Z");
        }
    }
}
