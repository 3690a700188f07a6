/*
 * List view that double-buffers its painting and does all of it in WM_PAINT; it enables notify
 * messages so OnNotifyMessage can swallow those whose Msg is 0x14.
 */
using System.Windows.Forms;

namespace EvlaLia.Windows.Controls
{
    public class FlickerFreeListView : ListView
    {
        public FlickerFreeListView()
        {
            SetStyle(
                ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.AllPaintingInWmPaint,
                true);

            SetStyle(ControlStyles.EnableNotifyMessage, true);
        }

        protected override void OnNotifyMessage(Message m)
        {
            if (m.Msg != 0x14)
            {
                base.OnNotifyMessage(m);
            }
        }
    }
}
