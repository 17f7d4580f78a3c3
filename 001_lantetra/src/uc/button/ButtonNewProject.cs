/*
 * Concrete icon button labeled from the resource Button_New_Project that draws one path holding
 * two figures, an outer outline and an inner outline started by the second M command.
 */
namespace lantetra.uc.button
{
    class ButtonNewProject : ButtonExeliqo
    {
        public ButtonNewProject()
        {
            TextBlock_ButtonName.Text = lantetra.Properties.Resources.Button_New_Project;

            // The inner figure ends without Z, and WPF treats an open figure as closed when
            // filling it.
            addPath("F1 M 28.035,322.477 L 22.458,322.477 C 22.282,322.477 22.129,323.981 22.129,324.165 L 22.129,325.952 L 22.129,326.999 L 22.129,341.036 C 22.129,341.352 22.399,341.477 22.715,341.477 L 44.760,341.477 C 45.077,341.477 45.129,341.352 45.129,341.036 L 45.129,339.491 L 45.129,339.491 L 45.129,326.002 C 45.129,325.684 45.025,324.477 44.709,324.477 L 29.725,324.477 L 28.625,322.967 C 28.500,322.816 28.233,322.477 28.035,322.477 L 28.035,322.477 Z M 27.924,324.867 L 28.646,325.896 L 28.985,326.477 L 29.725,326.477 L 43.129,326.477 L 43.129,339.459 L 43.129,339.477 L 24.129,339.477 L 24.129,326.999 L 24.129,325.952 L 24.129,324.477 L 28.129,324.477");
        }
    }
}
