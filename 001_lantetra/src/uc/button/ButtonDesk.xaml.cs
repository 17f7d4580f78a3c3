/*
 * Defines a button with a fixed label and a single path icon, leaving colours, layout and
 * behaviour to ButtonExeliqo.
 */
namespace lantetra.uc.button {
    /// <summary>
    /// ButtonDesk.xaml 的互動邏輯
    /// </summary>
    internal class ButtonDesk : ButtonExeliqo {

        #region Construction and Initialization
        public ButtonDesk() {
            TextBlock_ButtonName.Text = "Desk";
            // This string is identical to the one in ButtonProgramming; it uses the F1 (nonzero)
            // fill rule and mixes straight L segments with cubic C segments.
            addPath("F1 M 47.590,528.657 L 20.492,528.657 L 20.492,514.067 L 47.590,514.067 L 47.590,528.657 Z M 47.865,512.855 L 20.217,512.855 C 20.217,512.855 19.154,512.855 19.154,513.919 C 19.154,517.314 19.154,527.730 19.154,530.931 C 19.154,531.995 20.217,531.995 20.217,531.995 L 30.826,531.995 L 30.826,535.501 L 28.107,535.501 C 27.744,535.501 27.447,535.796 27.447,536.160 C 27.447,536.523 27.744,536.817 28.107,536.817 L 39.977,536.817 C 40.342,536.817 40.634,536.523 40.634,536.160 C 40.634,535.796 40.342,535.501 39.977,535.501 L 37.231,535.501 L 37.231,531.995 L 47.865,531.995 C 47.865,531.995 48.928,531.995 48.928,530.931 C 48.928,527.503 48.928,517.110 48.928,513.919 C 48.928,512.855 47.865,512.855 47.865,512.855 Z");
        }
        #endregion
    }
}
