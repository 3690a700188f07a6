namespace EvlaLia.Windows.Controls
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Custom menu that activate parent window by item click
    /// </summary>
    public class MyMenuStrip : MenuStrip
    {
        /// <summary>
        /// Activate message
        /// </summary>
        private const UInt32 WM_MOUSEACTIVATE = 0x0021;

        /// <summary>
        /// Activate no eat
        /// </summary>
        private const UInt32 MA_ACTIVATE = 1;

        /// <summary>
        /// Activate eat
        /// </summary>
        private const UInt32 MA_ACTIVATEANDEAT = 2;

        /// <summary>
        /// Window massage
        /// </summary>
        /// <param name="m">Message</param>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);

            // When a click would activate the window and be discarded, it is turned into plain
            // activation, so the same first click also reaches the menu item.
            if (m.Msg == WM_MOUSEACTIVATE && m.Result == (IntPtr)MA_ACTIVATEANDEAT)
            {
                m.Result = (IntPtr)MA_ACTIVATE;
            }
        }
    }
}
