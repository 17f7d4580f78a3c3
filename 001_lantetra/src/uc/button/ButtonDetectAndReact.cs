/*
 * A ButtonExeliqo with a resource-text label and a bolt icon drawn as one closed outline.
 */
namespace lantetra.uc.button
{
    class ButtonDetectAndReact : ButtonExeliqo
    {
        public ButtonDetectAndReact()
        {
            TextBlock_ButtonName.Text = lantetra.Properties.Resources.Button_DetectAndReact;

            // Lightning bolt.
            addPath("F1 M 13,1 L 5,14 L 11,14 L 9,23 L 19,9 L 13,9 L 15,1 Z");
        }
    }
}
