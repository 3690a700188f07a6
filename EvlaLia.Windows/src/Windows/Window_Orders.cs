/*
 * Shows the current simulation account's orders in an OrderListControl and lets the user edit,
 * clear or close them from the grid. The constructor defines every report column: cell text, sort
 * comparer, highlight colour, close button and double-click action. It also hands the list a
 * predicate that takes open orders for the top part and one that takes pending orders for the
 * bottom part. Setting Simulation or receiving a data-set update rebinds the orders and status
 * lines and schedules a repaint, which UpdateUI carries out on a later call. A right click opens
 * either a per-order menu or a column-visibility menu stored in
 * Program.Settings.HiddenOrdersColumns.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Simulations;
using EvlaLia.Data.Simulations.Accounts;
using EvlaLia.Data.Simulations.Reports;
using EvlaLia.Windows.Common;
using EvlaLia.Windows.Controls;
using EvlaLia.Windows.Forms.Dialogs;
using EvlaLia.Windows.Reports;
using MetroFramework;

namespace EvlaLia.Windows.Windows
{
    [Window("Orders")]
    public partial class Window_Orders : Window
    {
        public Window_Orders()
        {
            InitializeComponent();
            // When Program.IsRunning is false, the window keeps only the layout from
            // InitializeComponent: an empty column array, no filters, no status lines and no
            // context-menu handler.
            if (!Program.IsRunning) return;

            contextMenu.SetStyle();
            contextMenu.SetDPI();
            Text = "Orders".Translate();

            // Two predicates split the list: orders with IsOpen go to the top filter and orders
            // with IsPending go to the bottom filter.
            listControl.TopOrderFilter = order => order.IsOpen;
            listControl.BottomOrderFilter = order => order.IsPending;
            // The list asks this delegate for each column, so hiding a column depends on the
            // persisted settings and not on anything held by the control.
            listControl.IsColumnVisible = IsColumnVisible;
            // In each ReportColumn, GetContent gives the cell text and Compare orders two orders
            // for sorting. The optional members add a back colour, a close button with its click
            // action, or a double-click action.
            listControl.Columns = new[]
                                  {
                                      new ReportColumn
                                      {
                                          // ID is the fixed key stored in HiddenOrdersColumns,
                                          // while Title is translated for display. Renaming an ID
                                          // makes an earlier hidden setting stop matching.
                                          ID = "ID",
                                          Title = "ID".Translate(),
                                          LeftAlighnment = true,
                                          Width = 30,
                                          GetContent = order => order.ID.ToString(),
                                          Compare = (x, y) => x.ID.CompareTo(y.ID),
                                      },
                                      new ReportColumn
                                      {
                                          ID = "Type",
                                          Title = "Type".Translate(),
                                          Width = 120,
                                          GetContent = order => order.TypeString,
                                          Compare = (x, y) => x.TypeString.CompareTo(y.TypeString),
                                      },
                                      new ReportColumn
                                      {
                                          ID = "Ticker",
                                          Title = "Ticker".Translate(),
                                          GetContent = order => order.Ticker.ToString(),
                                          Compare = (x, y) => x.Ticker.Name.CompareTo(y.Ticker.Name),
                                      },
                                      new ReportColumn
                                      {
                                          ID = "Size",
                                          Title = "Size".Translate(),
                                          GetContent = order =>
                                                       {
                                                           // The size is shown in lots, for example Size 200000
                                                           // with a lot size of 100000 shows as 2. Sorting
                                                           // still uses the raw Size. The decimal precision
                                                           // comes from the window's Simulation account
                                                           // MinLotSize, not from order.Account. The ! relies
                                                           // on rows existing only while the simulation has an
                                                           // account, which OnSimulationUpdated ensures by
                                                           // emptying Orders otherwise.
                                                           var size = order.Size / order.Account.GetLotSize(order.Ticker.Name);
                                                           var precision = Price.GetPrecision(Simulation!.Account!.MinLotSize);
                                                           return Price.ToString(size, precision);
                                                       },
                                          Compare = (x, y) => x.Size.CompareTo(y.Size),
                                      },
                                      new ReportColumn
                                      {
                                          ID = "Comment",
                                          Title = "Comment".Translate(),
                                          GetContent = order => order.Comment,
                                          Compare = (x, y) => x.Comment.DefaultValue("").CompareTo(y.Comment.DefaultValue("")),
                                          DoubleClickAction = order =>
                                                              {
                                                                  // The dialog opens pre-filled with the current
                                                                  // comment and with the caret at the end. Any result
                                                                  // other than OK returns before a transaction is
                                                                  // opened, so the order is left unchanged.
                                                                  using var dialog = new TextDialog
                                                                                     {
                                                                                         Title = $"#{order.ID} {"Comment".Translate()}",
                                                                                         Value = order.Comment,
                                                                                         MoveCaretToTheEnd = true,
                                                                                     };
                                                                  if (dialog.ShowDialog() != DialogResult.OK) return;
                                                                  // This uses the order's own Simulation for the
                                                                  // transaction, not the window's property. Unlike the
                                                                  // close buttons, no RaiseUpdated call follows the
                                                                  // commit.
                                                                  using var transaction = order.Simulation.BeginTransaction();
                                                                  order.Comment = dialog.Value;
                                                                  transaction.Commit();
                                                              },
                                      },
                                      new ReportColumn
                                      {
                                          ID = "Target",
                                          Title = "Target".Translate("Target.Price"),
                                          GetContent = order => order.Ticker.FormatPrice(order.TargetPrice),
                                          GetBackColor = order => order.IsPending && order.TargetPrice != 0 && order.TargetPriceDistance < Program.Settings.PriceHighlightDistance
                                                                      ? Program.Settings.DayOrNightStyle ? Color.LightGray : Color.DarkSlateGray
                                                                      : Program.Settings.DayOrNightStyle ? Color.White : Color.Black,
                                          Compare = (x, y) => x.TargetPrice.CompareTo(y.TargetPrice),
                                      },
                                      new ReportColumn
                                      {
                                          ID = "Open",
                                          Title = "Open".Translate("Open.Price"),
                                          GetContent = order => order.Ticker.FormatPrice(order.OpenPrice),
                                          Compare = (x, y) => x.OpenPrice.CompareTo(y.OpenPrice),
                                      },
                                      new ReportColumn
                                      {
                                          ID = "StopLoss",
                                          Title = "Stop Loss".Translate(),
                                          GetContent = order => order.Ticker.FormatPrice(order.StopLossPrice),
                                          GetBackColor = order => order.StopLossPrice != 0 && order.StopLossDistanceFromCurrentPrice < Program.Settings.PriceHighlightDistance
                                                                      ? Program.Settings.DayOrNightStyle ? Color.LightCoral : Color.DarkRed
                                                                      : Program.Settings.DayOrNightStyle ? Color.White : Color.Black,
                                          Compare = (x, y) => x.StopLossPrice.CompareTo(y.StopLossPrice),
                                          ShowCloseButton = order => order.StopLossPrice > 0,
                                          CloseButtonClicked = order =>
                                                               {
                                                                   // A stop loss of 0 means none: ShowCloseButton needs
                                                                   // a value above 0 and the highlight needs a value
                                                                   // other than 0. Clearing it is therefore a committed
                                                                   // assignment of 0.
                                                                   using (var transaction = Simulation!.BeginTransaction())
                                                                   {
                                                                       order.StopLossPrice = 0;
                                                                       transaction.Commit();
                                                                   }
                                                                   // The notification runs after the using block has
                                                                   // disposed the transaction, so it follows the
                                                                   // committed change.
                                                                   order.Database.Simulation!.RaiseUpdated();
                                                               },
                                      },
                                      new ReportColumn
                                      {
                                          ID = "TakeProfit",
                                          Title = "Take Profit".Translate(),
                                          GetContent = order => order.Ticker.FormatPrice(order.TakeProfitPrice),
                                          GetBackColor = order => order.TakeProfitPrice != 0 && order.TakeProfitDistanceFromCurrentPrice < Program.Settings.PriceHighlightDistance
                                                                      ? Program.Settings.DayOrNightStyle ? Color.LightGreen : Color.DarkGreen
                                                                      : Program.Settings.DayOrNightStyle ? Color.White : Color.Black,
                                          Compare = (x, y) => x.TakeProfitPrice.CompareTo(y.TakeProfitPrice),
                                          ShowCloseButton = order => order.TakeProfitPrice > 0,
                                          CloseButtonClicked = order =>
                                                               {
                                                                   // Same pattern as the stop-loss button: writing 0
                                                                   // removes the take profit, which also hides this
                                                                   // button and its highlight.
                                                                   using (var transaction = Simulation!.BeginTransaction())
                                                                   {
                                                                       order.TakeProfitPrice = 0;
                                                                       transaction.Commit();
                                                                   }
                                                                   // Raised outside the transaction scope, after the
                                                                   // commit, as in the stop-loss column.
                                                                   order.Database.Simulation!.RaiseUpdated();
                                                               },
                                      },
                                      new ReportColumn
                                      {
                                          ID = "Commission",
                                          Title = "Commission".Translate(),
                                          GetContent = order => order.Commission != 0 ? Format.FormatMoney(order.Commission, order.Account.CurrencyFormatting) : "",
                                          Compare = (x, y) => x.Commission.CompareTo(y.Commission),
                                      },
                                      new ReportColumn
                                      {
                                          ID = "Swap",
                                          Title = "Swap".Translate(),
                                          GetContent = order => order.Swap != 0 ? Format.FormatMoney(order.Swap, order.Account.CurrencyFormatting) : "",
                                          Compare = (x, y) => x.Swap.CompareTo(y.Swap),
                                      },
                                      new ReportColumn
                                      {
                                          ID = "ProfitPps",
                                          Title = $"{"Profit".Translate()}, {"pps".Translate()}",
                                          GetContent = order => order.IsPending ? "" : order.ProfitPips.ToString(),
                                          Compare = (x, y) => x.ProfitPips.CompareTo(y.ProfitPips),
                                      },
                                      new ReportColumn
                                      {
                                          ID = "MaxProfitPps",
                                          Title = $"{"Max Profit".Translate()}, {"pps".Translate()}",
                                          GetContent = order => !order.WasOpen ? "" : order.MaxProfitPips.ToString(),
                                          Compare = (x, y) => x.MaxProfitPips.CompareTo(y.MaxProfitPips),
                                      },
                                      new ReportColumn
                                      {
                                          ID = "MaxLossPps",
                                          Title = $"{"Max Loss".Translate()}, {"pps".Translate()}",
                                          GetContent = order => !order.WasOpen ? "" : order.MaxLossPips.ToString(),
                                          Compare = (x, y) => x.MaxLossPips.CompareTo(y.MaxLossPips),
                                      },
                                      new ReportColumn
                                      {
                                          ID = "ProfitMoney",
                                          Title = "Profit, $".Translate(),
                                          GetContent = order => order.IsPending ? "" : Format.FormatMoney(order.Profit, order.Account.CurrencyFormatting),
                                          Compare = (x, y) => x.Profit.CompareTo(y.Profit),
                                          CloseButtonClicked = order =>
                                                               {
                                                                   // Closes the whole remaining order size. If
                                                                   // CloseOrder throws, the message goes to an error
                                                                   // dialog and Commit is skipped. A closed order skips
                                                                   // the transaction completely.
                                                                   if (!order.IsClosed)
                                                                       using (var transaction = Simulation!.BeginTransaction())
                                                                           try
                                                                           {
                                                                               order.Account.CloseOrder(order, order.Size);
                                                                               transaction.Commit();
                                                                           }
                                                                           catch (Exception exception)
                                                                           {
                                                                               Win.ErrorDialog(exception.Message, "Can't close order".Translate());
                                                                           }

                                                                   // Runs in every case, including when the order was
                                                                   // already closed or closing failed.
                                                                   order.Database.Simulation!.RaiseUpdated();
                                                               },
                                      },
                                  };
            listControl.ShowContextMenu += OnContextMenu;
        }

        /// <summary>
        /// The setter always calls OnSimulationUpdated, so assigning null also clears the list and
        /// status lines.
        /// </summary>
        public override Simulation? Simulation
        {
            get => _simulation;
            set
            {
                _simulation = value;
                OnSimulationUpdated();
            }
        }
        private Simulation? _simulation;

        /// <summary>
        /// A data-set change is handled exactly like a simulation change, with a full rebind.
        /// </summary>
        public override void OnDataSetsUpdated()
        {
            OnSimulationUpdated();
        }

        /// <summary>
        /// The status-line delegates capture the account and read Balance, Equity, FreeMargin,
        /// Margin and UnreleasedProfit each time they are called. Assigning them once keeps the
        /// displayed values current without rebinding.
        /// </summary>
        public override void OnSimulationUpdated()
        {
            if (Simulation?.Account is {} account)
            {
                listControl.StatusLineLeft = () => "Balance: {0} Equity: {1} Free Balance: {2} Margin: {3}".Translate().R(Format.FormatMoney(account.Balance, Simulation.Account.CurrencyFormatting),
                                                                                                                          Format.FormatMoney(account.Equity, Simulation.Account.CurrencyFormatting),
                                                                                                                          Format.FormatMoney(account.FreeMargin, Simulation.Account.CurrencyFormatting),
                                                                                                                          Format.FormatMoney(account.Margin, Simulation.Account.CurrencyFormatting));
                listControl.StatusLineRight = () => Format.FormatMoney(account.UnreleasedProfit, Simulation.Account.CurrencyFormatting);
                // The list gets the account's full order collection. The top and bottom predicates
                // set in the constructor do the splitting.
                listControl.Orders = Simulation.Account.Orders.All;
            }
            else
            {
                // With no simulation or no account, the list gets an empty array and blank status
                // lines, so no column code that uses Simulation! can run for a stale order.
                listControl.Orders = Array.Empty<Order>();
                listControl.StatusLineLeft = () => "";
                listControl.StatusLineRight = () => "";
            }

            // Updates only postpone the repaint instead of drawing at once. Each call moves the
            // deadline to now plus 100 ms, so calls at T, T+50 and T+90 give one repaint on the
            // first UpdateUI after T+190.
            NextUpdate = DateTime.Now + TimeSpan.FromMilliseconds(100);
        }
        /// <summary>
        /// DateTime.MaxValue means no repaint is pending, because DateTime.Now can never be later
        /// than it.
        /// </summary>
        private DateTime NextUpdate = DateTime.MaxValue;

        public override void UpdateUI()
        {
            // Invalidate(true) also repaints child controls. The deadline is reset right away, so
            // one scheduled update gives exactly one invalidate.
            if (DateTime.Now > NextUpdate)
            {
                listControl.Invalidate(true);
                NextUpdate = DateTime.MaxValue;
            }

            // The base update runs on every call, whether or not a repaint was due.
            base.UpdateUI();
        }

        /// <summary>
        /// Value1 is the order under the cursor, or null, and Value2 is the point where the menu is
        /// shown.
        /// </summary>
        private void OnContextMenu(object? sender, EventArgs<Order?, Point> e)
        {
            // Only an open or pending order, one that is not closed, gets the order-specific
            // OrderMenu. Empty space or a closed order falls back to the column-visibility menu.
            if (e.Value1 != null && !e.Value1.IsClosed)
            {
                var menu = new OrderMenu(e.Value1);
                menu.Show(this, e.Value2);
            }
            else
            {
                contextMenu.Show(this, e.Value2);
            }
        }

        /// <summary>
        /// A column is visible unless its ID appears in the persisted hidden list, so a new column
        /// is shown by default.
        /// </summary>
        private bool IsColumnVisible(ReportColumn column)
        {
            return !Program.Settings.HiddenOrdersColumns.Contains(column.ID);
        }

        /// <summary>
        /// The submenu is rebuilt each time it opens, so its check marks match the current
        /// settings. Clear also drops the separator added by the designer, and a new separator is
        /// added below the column items.
        /// </summary>
        private void menuItem_Columns_DropDownOpening(object sender, EventArgs e)
        {
            menuItem_Columns.DropDownItems.Clear();
            foreach (var column in listControl.Columns)
            {
                var item = new ToolStripMenuItem(column.Title) { Checked = IsColumnVisible(column) };
                // Clicking toggles against the current state: a visible column's ID is added to
                // the hidden list, otherwise it is removed. UpdateColumns then applies the change.
                // Each handler uses its own loop variable column.
                item.Click += (o, args) =>
                              {
                                  if (IsColumnVisible(column)) Program.Settings.HiddenOrdersColumns.Add(column.ID);
                                  else Program.Settings.HiddenOrdersColumns.Remove(column.ID);
                                  listControl.UpdateColumns();
                              };
                menuItem_Columns.DropDownItems.Add(item);
            }

            menuItem_Columns.DropDownItems.Add(new ToolStripSeparator());
            // Program.Icons["Blank"] is set as the image of the Show All item.
            var showAll = menuItem_Columns.DropDownItems.Add("Show All".Translate());
            showAll.Image = Program.Icons["Blank"];
            showAll.Click += (o, args) =>
                             {
                                 // Only IDs of the current columns are removed. Other entries in
                                 // HiddenOrdersColumns are left in place.
                                 foreach (var column in listControl.Columns) Program.Settings.HiddenOrdersColumns.Remove(column.ID);
                                 listControl.UpdateColumns();
                             };
        }
    }
}
