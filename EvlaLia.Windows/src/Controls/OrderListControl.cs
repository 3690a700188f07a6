/*
 * Displays orders in a virtual, owner-drawn details list, split into two groups with a status row
 * between them. The Orders setter divides its input with TopOrderFilter and BottomOrderFilter,
 * sizes the virtual list to both counts plus one, and sorts each group; OnRetrieveVirtualItem maps
 * each row index back to its group. Every column position refers to VisibleColumns, which
 * UpdateColumns adds to the list in the same order. Per-cell close buttons are armed while
 * painting under the mouse, repainted on each mouse move, and fired by the next click or
 * double-click.
 */
using EvlaLia.Data.Simulations.Accounts;
using EvlaLia.Data.Simulations.Reports;
using EvlaLia.Windows.Reports;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Linq;

namespace EvlaLia.Windows.Controls
{
    public partial class OrderListControl : UserControl
    {
        static readonly Charts.GDI GDI = Charts.GDI.Main;

        public Func<ReportColumn, bool> IsColumnVisible;

        private ReportColumn[] _columns = new ReportColumn[0];

        /// <summary>
        /// By default every order goes to the top group and none to the bottom; an order passing
        /// both filters appears in both groups, and one passing neither is not shown.
        /// </summary>
        public Func<Order, bool> TopOrderFilter = order => true;
        private List<Order> TopOrders = new List<Order>();
        public Func<Order, bool> BottomOrderFilter = order => false;
        private List<Order> BottomOrders = new List<Order>();

        /// <summary>
        /// Called on every paint of the status row, so they can return live text.
        /// </summary>
        public Func<string> StatusLineLeft = () => "";
        public Func<string> StatusLineRight = () => "";

        /// <summary>
        /// Set while painting a hovered close button: the action to run on the next click and the
        /// "row.column" key of the cell that armed it.
        /// </summary>
        private string CloseButtonKey;
        private Action CloseButtonClicked;

        public int SortColumnIndex = 0;
        public bool SortAscending = true;

        public OrderListControl()
        {
            InitializeComponent();
            // When Program.IsRunning is false, only the designer layout is applied and the list
            // styling below is skipped.
            if (!Program.IsRunning) return;

            listView.ResetBackColor();
            listView.SetStyle();
            listView.VerticalScrollbarAlwaysVisible = true;
        }

        public ReportColumn[] Columns
        {
            get => _columns;
            set { _columns = value; UpdateColumns(); }
        }

        IEnumerable<ReportColumn> VisibleColumns =>
            (IsColumnVisible == null) ? Columns : Columns.Where(IsColumnVisible);

        /// <summary>
        /// Rebuilds every header, sharing the list's client width in proportion to
        /// ReportColumn.Width: widths 1, 2 and 1 in a 400-pixel list give 100, 200 and 100 pixels,
        /// truncated to int. With no columns it returns and leaves the existing headers. Runs on
        /// each resize of the control.
        /// </summary>
        public void UpdateColumns()
        {
            if (Columns.Length == 0) return;

            SuspendLayout();

            listView.Columns.Clear();
            var columns = VisibleColumns.ToArray();
            double width = columns.Sum(x => x.Width);
            foreach (var column in columns)
            {
                var portion = listView.ClientSize.Width * (column.Width / width);
                listView.Columns.Add(column.Title, (int)portion, column.LeftAlighnment ? HorizontalAlignment.Left : HorizontalAlignment.Right);
            }

            ResumeLayout();
            listView.Invalidate(true);
        }

        public Order[] Orders
        {
            get
            {
                var result = new List<Order>();
                result.AddRange(TopOrders);
                result.AddRange(BottomOrders);
                return result.ToArray();
            }
            set
            {
                TopOrders = new List<Order>(value.Where(x => TopOrderFilter(x)));
                BottomOrders = new List<Order>(value.Where(x => BottomOrderFilter(x)));

                // The extra row is the status row that separates the two groups.
                try { listView.VirtualListSize = TopOrders.Count + BottomOrders.Count + 1; } catch { }
                Sort();
            }
        }

        /// <summary>
        /// In virtual mode Items[i] is built through OnRetrieveVirtualItem; the status row has no
        /// Tag, so selecting it yields null.
        /// </summary>
        public Order SelectedOrder => (listView.SelectedIndices.Count == 0) ? null : listView.Items[listView.SelectedIndices[0]].Tag as Order;

        private void OnRetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            var columns = VisibleColumns.ToArray();

            // With 3 top orders, rows 0-2 are top orders, row 3 is the status row and row 4 maps
            // to BottomOrders[0]. The status row gets no Tag, which is how the drawing and click
            // handlers recognise it.
            if (e.ItemIndex == TopOrders.Count)
            {
                e.Item = new ListViewItem("status");
                for (var i = 0; i < listView.Columns.Count; i++) e.Item.SubItems.Add("");
                return;
            }

            if (e.ItemIndex < TopOrders.Count)
            {
                var order = TopOrders[e.ItemIndex];
                e.Item = new ListViewItem(columns.Length > 0  ? columns[0].SafeGetContent(order) : "") { Tag = order };
                // Each later cell is tagged with its ReportColumn for the double-click hit test;
                // the first column's cell is the item text and carries no column Tag.
                foreach (var column in columns.Skip(1)) e.Item.SubItems.Add(column.SafeGetContent(order)).Tag = column;
            }
            else if (e.ItemIndex > TopOrders.Count)
            {
                var order = BottomOrders[e.ItemIndex - TopOrders.Count - 1];
                e.Item = new ListViewItem(columns.Length > 0 ? columns[0].SafeGetContent(order) : "") { Tag = order };
                foreach (var column in columns.Skip(1)) e.Item.SubItems.Add(column.SafeGetContent(order)).Tag = column;
            }
            else
            {
                e.Item = new ListViewItem("");
                for (var i = 0; i < listView.Columns.Count; i++) e.Item.SubItems.Add("");
            }
        }

        private void OnDrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            var columns = VisibleColumns.ToArray();

            // Headers get a black band on a black list and a light gray one otherwise, with a
            // dotted separator on every column except the last.
            e.Graphics.FillRectangle(listView.BackColor == Color.Black ? GDI.SolidBrush(Color.Black) : GDI.SolidBrush(Color.FromArgb(238, 238, 242)), e.Bounds);
            if (e.ColumnIndex != columns.Length - 1)
                e.Graphics.DrawLine(GDI.Pen(Color.SlateGray, DashStyle.Dot, 1), e.Bounds.Right - 1, e.Bounds.Top + 4, e.Bounds.Right - 1, e.Bounds.Bottom - 4);

            var stringSize = e.Graphics.MeasureString(e.Header.Text, e.Font, e.Bounds.Size);
            var rect = e.Bounds;
            // Right-aligned headers are shifted so the measured text ends 2 pixels before the
            // column's right edge.
            if (e.Header.TextAlign == HorizontalAlignment.Right)
                rect = new Rectangle(new Point((int)(e.Bounds.Right - stringSize.Width - 2), e.Bounds.Top), e.Bounds.Size);

            e.Graphics.DrawString(e.Header.Text, e.Font, GDI.SolidBrush(listView.ForeColor), rect, new StringFormat(StringFormatFlags.NoWrap));
        }

        private void OnDrawItem(object sender, DrawListViewItemEventArgs e)
        {
            // Fills the whole row before its cells are drawn: the status row in the accent blue,
            // selected order rows in light orange.
            if (e.Item.Tag == null)
            {
                e.Graphics.FillRectangle(GDI.SolidBrush(Color.FromArgb(0, 174, 219)), e.Bounds);
                return;
            }

            e.Graphics.FillRectangle(
                (e.State & ListViewItemStates.Selected) != 0 ? GDI.SolidBrush(Color.FromArgb(255, 201, 145)) : GDI.SolidBrush(listView.BackColor)
                , e.Bounds);
        }

        private void OnDrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            var columns = VisibleColumns.ToArray();
            var column = columns[e.ColumnIndex];

            // Side of the close-button square, scaled with the icon set; at scale 1.5 it is 18
            // pixels.
            var btnWidth = (int)(12 * Program.Icons.Scale);

            if (e.Item.Tag == null)
            {
                using (var stringFormat = new StringFormat())
                {
                    if (e.Header.TextAlign == HorizontalAlignment.Right)
                        stringFormat.Alignment = StringAlignment.Far;
                    if (e.Header.TextAlign == HorizontalAlignment.Center)
                        stringFormat.Alignment = StringAlignment.Center;

                    var font = new Font(listView.Font, FontStyle.Italic);
                    // The status text starts 10 pixels into the first cell and spans the width of
                    // all columns except the last, so StatusLineLeft can run past the first
                    // column; StatusLineRight is right-aligned in the last cell, leaving room for
                    // a close button if that column has one.
                    var rect = new Rectangle(e.Bounds.Left + 10, e.Bounds.Top + 1, listView.Columns.Cast<ColumnHeader>().Take(listView.Columns.Count - 1).Sum(x => x.Width), e.Bounds.Height);
                    if (e.ColumnIndex == 0)
                        e.Graphics.DrawString(StatusLineLeft(), font, Brushes.Black, rect, stringFormat);

                    if (e.ColumnIndex == listView.Columns.Count - 1)
                    {
                        stringFormat.Alignment = StringAlignment.Far;
                        e.Graphics.DrawString(StatusLineRight(), font, Brushes.Black, (column.CloseButtonClicked != null) ?
                            new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width - btnWidth, e.Bounds.Height) : e.Bounds, stringFormat);
                    }
                }

                return;
            }

            using (var stringFormat = new StringFormat())
            {
                // In order rows the first column is drawn left-aligned and every other column
                // right-aligned, whatever the header alignment.
                if (e.ColumnIndex != 0)
                    stringFormat.Alignment = StringAlignment.Far;

                var focused = e.ItemState.HasFlag(ListViewItemStates.Focused) && e.ItemState.HasFlag(ListViewItemStates.Selected);
                var backColor = (column.GetBackColor == null) ? listView.BackColor : column.SafeGetBackColor((Order)e.Item.Tag);
                var foreColor = ((e.ItemState & ListViewItemStates.Selected) != 0) ? GDI.SolidBrush(Color.Black) : GDI.SolidBrush(listView.ForeColor);

                // A cell gets its own fill only when the column supplies GetBackColor; a focused
                // selected row overrides that fill with the selection orange.
                if (column.GetBackColor != null)
                    e.Graphics.FillRectangle(GDI.SolidBrush(focused ? Color.FromArgb(255, 201, 145) : backColor), e.Bounds);

                if (column.CloseButtonClicked != null)
                {
                    e.Graphics.DrawString(e.SubItem.Text, listView.Font, foreColor
                        , new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width - btnWidth, e.Bounds.Height)
                        , stringFormat);

                    if (column.ShowCloseButton((Order)e.Item.Tag))
                    {
                        var btnRect = new Rectangle(
                                        e.Bounds.X + e.Bounds.Width - btnWidth
                                        , e.Bounds.Y + (e.Bounds.Height - btnWidth) / 2
                                        , btnWidth, btnWidth);

                        // Hover is tested against the button enlarged by 2 pixels on each side,
                        // using the current mouse position; that is why OnMouseMove repaints the
                        // whole list.
                        var buffer = new Rectangle(btnRect.Left - 2, btnRect.Top - 2, btnRect.Width + 4, btnRect.Height + 4);
                        var hover = buffer.Contains(listView.PointToClient(MousePosition));
                        if (hover)
                        {
                            e.Graphics.DrawImage(Program.Icons["Delete"], btnRect);
                            // Arming captures this cell's order and column; key "4.2" marks row 4,
                            // column 2.
                            CloseButtonClicked = () => column.CloseButtonClicked((Order)e.Item.Tag);
                            CloseButtonKey = e.ItemIndex + "." + e.ColumnIndex;
                        }
                        else
                        {
                            e.Graphics.DrawImage(Program.Icons["DeleteGray"], btnRect);

                            // Disarms only if this same cell armed it, so buttons in other cells
                            // that are painted later without hover do not clear it.
                            if (CloseButtonKey == e.ItemIndex + "." + e.ColumnIndex)
                            {
                                CloseButtonClicked = null;
                                CloseButtonKey = null;
                            }
                        }
                    }
                }
                else
                {
                    e.Graphics.DrawString(e.SubItem.Text, listView.Font, foreColor, e.Bounds, stringFormat);
                }
            }
        }

        public event EventHandler<EventArgs<Order, Point>> ShowContextMenu;
        protected virtual void OnMouseDown(object sender, MouseEventArgs e)
        {
            var item = listView.GetItemAt(e.X, e.Y);
            Order order = null;
            if (item != null)
            {
                // Any button press selects the row under the pointer; a right-click raises
                // ShowContextMenu with that order, which is null on empty space or the status row,
                // and the point in list coordinates.
                item.Selected = true;
                order = item.Tag as Order;
            }

            if (e.Button == MouseButtons.Right && ShowContextMenu != null)
                ShowContextMenu(this, new EventArgs<Order, Point>(order, e.Location));
        }

        public event EventHandler<EventArgs<Order>> OrderDoubleClick;
        private void OnDoubleClick(object sender, EventArgs e)
        {
            if (SelectedOrder == null) return;

            // An armed close button takes priority; otherwise the cell under the mouse decides, in
            // order: a column DoubleClickAction, then editing an open order, then OrderDoubleClick
            // for a closed one.
            if (CloseButtonClicked != null)
            {
                CloseButtonClicked();
                CloseButtonClicked = null;
                CloseButtonKey = null;
                return;
            }

            var hit = listView.HitTest(listView.PointToClient(Control.MousePosition));
            var column = (hit.SubItem == null) ? null : hit.SubItem.Tag as ReportColumn;
            if (column != null && column.DoubleClickAction != null)
            {
                column.DoubleClickAction(SelectedOrder);
            }
            else if (!SelectedOrder.IsClosed)
            {
                (new OrderMenu(SelectedOrder)).OnEdit(this, new EventArgs());
            }
            else if (OrderDoubleClick != null) OrderDoubleClick(this, new EventArgs<Order>(SelectedOrder));
        }

        private void Sort(bool updateIcon = false)
        {
            var columns = VisibleColumns.ToArray();
            if (columns.Length == 0) return;
            if (SortColumnIndex < 0 || SortColumnIndex >= columns.Length) return;

            var sortColumn = columns[SortColumnIndex];
            // Each group is sorted separately so the status row stays between them, and descending
            // order swaps the comparison arguments. An out-of-range SortColumnIndex leaves both
            // lists unsorted.
            TopOrders.Sort((x, y) => SortAscending ? sortColumn.Compare(x, y) : sortColumn.Compare(y, x));
            BottomOrders.Sort((x, y) => SortAscending ? sortColumn.Compare(x, y) : sortColumn.Compare(y, x));

            if (updateIcon)
            {
                for (var i = 0; i < columns.Length; i++)
                    listView.SetSortIcon(i, SortOrder.None);

                listView.SetSortIcon(SortColumnIndex, SortAscending ? SortOrder.Ascending : SortOrder.Descending);
            }

            listView.Invalidate();
        }

        private void OnColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Clicking the current sort column flips its direction; a newly chosen column starts
            // descending.
            if (e.Column == SortColumnIndex) SortAscending = !SortAscending;
            else
            {
                SortColumnIndex = e.Column;
                SortAscending = false;
            }
            Sort(true);
        }

        private void OnMouseMove(object sender, MouseEventArgs e) => listView.Invalidate();

        private void OnMouseClick(object sender, MouseEventArgs e)
        {
            // A single click runs and then clears an armed close-button action.
            if (CloseButtonClicked != null)
            {
                CloseButtonClicked();
                CloseButtonClicked = null;
                CloseButtonKey = null;
            }
        }

        private void OrderListControl_Resize(object sender, EventArgs e) => UpdateColumns();
    }
}
