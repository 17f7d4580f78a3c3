using System.Windows;

namespace lantetra.lib.window_manager
{
    /// <summary>
    /// This class provides a window manager
    /// </summary>
    static class WindowManager
    {
        /// <summary>
        /// This method centers a given window
        /// </summary>
        /// <param name="pWindow">Given window</param>
        static public void centerWindow( Window pWindow )
        {
            // Using default values
            centerWindow( pWindow, _defaultWidth, _defaultHeight );
        }

        /// <summary>
        /// This method centers a given window
        /// </summary>
        /// <param name="pWindow">Given window</param>
        /// <param name="pWidth">Given initial width (NOT INCLUDING WINDOW FRAME!!!)</param>
        /// <param name="pHeight">Given initial height (NOT INCLUDING WINDOW FRAME!!!)</param>
        static public void centerWindow( Window pWindow, uint pWidth, uint pHeight )
        {
            // Getting work area
            Rect workArea                 = SystemParameters.WorkArea;
            pWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            // Centres on the work area, which excludes the taskbar. Sizes are unsigned, so pWidth
            // / 2 is integer division: 1290 gives 645, and the window's left edge is half the
            // work-area width minus 645.
            pWindow.Left                  = workArea.Width  / 2 - pWidth  / 2;
            pWindow.Top                   = workArea.Height / 2 - pHeight / 2;
            // The size is set after the position, and it excludes the frame, so the frame makes
            // the window a little larger than asked.
            pWindow.Width                 = pWidth;
            pWindow.Height                = pHeight;
        }

        #region fields
        /// <summary>
        /// Used by the one-argument overload.
        /// </summary>
        private static uint _defaultWidth  = 1290;
        private static uint _defaultHeight =  650;
        #endregion
    }//class WindowManager
}//namespace lantetra.lib.window_manager
