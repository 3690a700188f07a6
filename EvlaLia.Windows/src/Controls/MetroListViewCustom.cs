using System.Drawing;
using System.Windows.Forms;
using MetroFramework;

namespace EvlaLia.Windows.Controls
{
    /// <summary>
    /// A ListView with the Metro theme settings of the other controls. The theme sets the colours
    /// unless UseCustomBackColor or UseCustomForeColor keep the ones given. Sort arrows are shown
    /// in the column titles.
    /// </summary>
    public class MetroListViewCustom : ListView
    {
        private const string AscendingMark = " \u25B2";
        private const string DescendingMark = " \u25BC";

        private MetroThemeStyle theme = MetroThemeStyle.Light;

        public MetroListViewCustom()
        {
            ApplyTheme();
        }

        public MetroThemeStyle Theme
        {
            get => theme;
            set
            {
                theme = value;
                ApplyTheme();
            }
        }

        public bool UseCustomBackColor { get; set; }
        public bool UseCustomForeColor { get; set; }

        /// <summary>
        /// The Metro accent-colour switch the designer code sets. A native list draws its
        /// selection in the system colours, so nothing here reads it.
        /// </summary>
        public bool UseStyleColors { get; set; }

        /// <summary>
        /// Whether the list takes the focus when clicked or tabbed to.
        /// </summary>
        public bool UseSelectable
        {
            get => GetStyle(ControlStyles.Selectable);
            set => SetStyle(ControlStyles.Selectable, value);
        }

        /// <summary>
        /// Keeps the vertical scroll bar shown when the rows fit, so columns don't move when the
        /// list grows. Windows shows it through user32 on each resize and update; elsewhere the
        /// list shows its bar on overflow only.
        /// </summary>
        public bool VerticalScrollbarAlwaysVisible
        {
            get => verticalScrollbarAlwaysVisible;
            set
            {
                verticalScrollbarAlwaysVisible = value;
                ShowVerticalScrollbar();
            }
        }
        private bool verticalScrollbarAlwaysVisible;

        private void ApplyTheme()
        {
            if (!UseCustomBackColor)
                BackColor = theme == MetroThemeStyle.Dark ? Color.Black : Color.White;
            if (!UseCustomForeColor)
                ForeColor = theme == MetroThemeStyle.Dark ? Color.White : Color.Black;
            Invalidate();
        }

        /// <summary>
        /// Brings the scroll bars up to date with the rows; a position of 0 or more also scrolls to
        /// that row.
        /// </summary>
        public void UpdateScrollbars(int position = -1)
        {
            if (position >= 0)
                SetScrollPosition(position);

            ShowVerticalScrollbar();
        }

        protected override void OnResize(System.EventArgs e)
        {
            base.OnResize(e);
            ShowVerticalScrollbar();
        }

        private void ShowVerticalScrollbar()
        {
            if (verticalScrollbarAlwaysVisible && IsHandleCreated && Common.Win.IsWindows)
                ShowScrollBar(Handle, SB_VERT, true);
        }

        /// <summary>
        /// Scrolls until the given row is in view; 0 scrolls to the top.
        /// </summary>
        public void SetScrollPosition(int index)
        {
            var count = VirtualMode ? VirtualListSize : Items.Count;
            if (count == 0)
                return;

            try
            {
                EnsureVisible(System.Math.Max(0, System.Math.Min(index, count - 1)));
            }
            catch (System.ArgumentOutOfRangeException) when (Common.Win.IsMono)
            {
                // Mono scrolls past the bar's range while the list is too small to show the row,
                // so there is nothing to scroll then.
            }
        }

        /// <summary>
        /// Marks a column title with an arrow for the sort order, or removes the arrow for None.
        /// </summary>
        public void SetSortIcon(int column, SortOrder order)
        {
            if (column < 0 || column >= Columns.Count)
                return;

            var header = Columns[column];
            var text = header.Text ?? "";
            if (text.EndsWith(AscendingMark) || text.EndsWith(DescendingMark))
                text = text.Substring(0, text.Length - AscendingMark.Length);

            if (order == SortOrder.Ascending)
                text += AscendingMark;
            else if (order == SortOrder.Descending)
                text += DescendingMark;

            if (header.Text != text)
                header.Text = text;
        }

        private const int SB_VERT = 1;

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool ShowScrollBar(System.IntPtr hWnd, int bar, bool show);
    }
}
