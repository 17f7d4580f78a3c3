/*
 * Labels a HelperButtonPopUp from resources and draws a floppy disk; the window and shutter run
 * opposite to the body, so nonzero fill leaves them open.
 */
namespace lantetra.uc.button
{
    class ButtonSaveProject : HelperButtonPopUp
    {
        public ButtonSaveProject()
        {
            TextBlock_ButtonName.Text = lantetra.Properties.Resources.Button_SaveProject;

            // Floppy disk: body, label window and shutter.
            addPath("F1 M 2,2 L 18,2 L 22,6 L 22,22 L 2,22 Z M 6,4 L 6,9 L 16,9 L 16,4 Z M 6,13 L 6,20 L 18,20 L 18,13 Z");
        }
    }
}
