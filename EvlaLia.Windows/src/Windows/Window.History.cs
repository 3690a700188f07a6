/*
 * Shows an account's closed orders in a sortable list whose columns can be hidden, and lets the
 * user open an order on a chart or edit its comment. Assigning Simulation calls
 * OnSimulationUpdated. That method binds the account's closed orders and the status-line delegates
 * to listControl, or clears them when there is no simulation or account. Column visibility lives
 * in Program.Settings.HiddenHistoryColumns: IsColumnVisible reads it and the Columns submenu
 * changes it, rebuilding its items each time it opens. Comment edits go through a TextDialog and
 * are written inside a simulation transaction.
 */
using EvlaLia.Data.Simulations;
using EvlaLia.Data.Simulations.Accounts;
using EvlaLia.Data.Simulations.Reports;
using EvlaLia.Data.Quotes;
using EvlaLia.Windows.Controls;
using EvlaLia.Windows.Forms.Dialogs;
using EvlaLia.Windows.Reports;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace EvlaLia.Windows.Windows
{
	[Window("History")]
	public class Window_History 
		:
		Window
	{
		#region Control

		private System.Windows.Forms.ContextMenuStrip contextMenu;
		/// <summary>
		/// Draws the orders; all column, filter and status-line behaviour is handed to it as
		/// delegates from this class.
		/// </summary>
		private EvlaLia.Windows.Controls.OrderListControl
            listControl;
		private System.Windows.Forms.ToolStripMenuItem menuItem_ShowOrderOnChart;
        private System.Windows.Forms.ToolStripMenuItem menuItem_Reports;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem menuItem_Columns;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem menuItem_Comment;
        /// <summary>
        /// Owns contextMenu, which is created with this container, so disposing it also disposes
        /// the menu.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #endregion

        #region Construction

		public Window_History()
		{
			// Must come first, because every later step configures controls created here.
			InitializeComponent();

            // Returning here keeps the designer defaults: no columns, an empty order array and
            // untranslated text.
            if( !Program.IsRunning ) // If program isn't started from Program.Start()
                return;

            contextMenu.SetStyle();
            contextMenu.SetDPI();

            Text = EvlaLia.Extentions.Translate( "History" );

            // Only orders whose IsClosed is true pass the top filter, and the bottom filter
            // rejects every order.
            listControl.TopOrderFilter = order => order.IsClosed;
            listControl.BottomOrderFilter = order => false;

            // Passed as a delegate rather than a fixed set, so the control reads
            // HiddenHistoryColumns as it stands whenever it asks.
            listControl.IsColumnVisible = IsColumnVisible;

            // Each entry pairs a display function with a comparer on the raw value, so sorting
            // follows numbers and dates rather than formatted text. The ID is the key kept in
            // HiddenHistoryColumns, and changing one makes a stored hidden entry stop matching.
            // Opened and the profit columns stay empty when WasOpen is false, and Commission and
            // Swap stay empty for zero. The Error, Stop Loss and Take Profit cells take a
            // highlight colour when the order has an error or was closed by that level; otherwise
            // they are white when DayOrNightStyle is true and black when it is false.
            listControl.Columns = new ReportColumn[]
            {
                new ReportColumn
                {
                    // Sorted on the numeric ID, not its text, so 10 comes after 9.
                    ID = "ID",
                    Title = EvlaLia.Extentions.Translate( "ID" ),
                    Width = 30,
                    LeftAlighnment = true,
                    GetContent = order => order.ID.ToString(),
                    Compare = ( x, y ) => x.ID.CompareTo( y.ID )
                },
                new ReportColumn
                {
                    ID = "Opened",
                    Title = EvlaLia.Extentions.Translate( "Opened" ),
                    Width = 120,
                    GetContent = order => order.WasOpen ? order.Opened.ToString() : "",
                    Compare = ( x, y ) => x.CompareByOpened( y )
                },
                new ReportColumn
                {
                    ID = "Type",
                    Title = EvlaLia.Extentions.Translate( "Type" ),
                    Width = 120,
                    GetContent = order => order.TypeString,
                    Compare = ( x, y ) => x.TypeString.CompareTo( y.TypeString )
                },
                new ReportColumn
                {
                    ID = "Ticker",
                    Title = EvlaLia.Extentions.Translate( "Ticker" ),
                    GetContent = order => order.Ticker.Name,
                    Compare = ( x, y ) => x.Ticker.Name.CompareTo( y.Ticker.Name )
                },
                new ReportColumn
                {
                    ID = "Size",
                    Title = EvlaLia.Extentions.Translate( "Size" ),
                    GetContent = order => {
                                 // Converts the raw size to lots using the lot size of this
                                 // order's account for the ticker; for example, a size of 50000
                                 // with a lot size of 100000 gives 0.5.
                                 double lots = order.Size / order.Account.GetLotSize(order.Ticker.Name);
                                 var minLotSize = Simulation.Account.MinLotSize;
                                 // Precision comes from the window's Simulation.Account.MinLotSize
                                 // rather than order.Account, so every row shows the same number
                                 // of decimals.
                                 byte precision = Price.GetPrecision(minLotSize);

                                 return Price.ToString(lots, precision);
                             },
                    Compare = ( x, y ) => x.Size.CompareTo( y.Size )
                },
                new ReportColumn
                {
                    ID = "Comment",
                    Title = EvlaLia.Extentions.Translate( "Comment" ),
                    GetContent = order => order.Comment,
                    Compare = ( x, y ) => x.Comment.DefaultValue( "" ).CompareTo( y.Comment.DefaultValue( "" ) ),
                    DoubleClickAction = order =>
                    {
                        // Same steps as OnOrderComment, but for the order whose Comment cell was
                        // double-clicked rather than the selected one.
                        var d = new TextDialog
                        {
                            Title = "#" + order.ID.ToString() + " " + EvlaLia.Extentions.Translate( "Comment" ),
                            Value = order.Comment,
                            MoveCaretToTheEnd = true,
                        };

                        try
                        {
                            // On cancel or close this returns with the comment untouched, and the
                            // finally block still disposes the dialog.
                            if( d.ShowDialog() != DialogResult.OK )
                                return;

                            // The new comment is set inside a simulation transaction and committed
                            // before the using block disposes it.
                            using( var t = order.Simulation.BeginTransaction() )
                            {
                                order.Comment = d.Value;
                                t.Commit();
                            }
                        }
                        finally
                        {
                            d?.Dispose();
                        }
                    }
                },
                new ReportColumn
                {
                    ID = "Error",
                    Title = EvlaLia.Extentions.Translate( "Error" ),
                    GetContent = order => order.Error,
                    GetBackColor = order => order.Error.HasValue()
                                            ? Color.DarkRed
                                            : Program.Settings.DayOrNightStyle
                                              ? Color.White
                                              : Color.Black,
                    Compare = (x, y) => x.Error.DefaultValue("").CompareTo(y.Error.DefaultValue(""))
                },
                new ReportColumn
                {
                    ID = "Target",
                    Title = EvlaLia.Extentions.Translate( "Target", "Target.Price" ),
                    GetContent = order => order.Ticker.FormatPrice(order.TargetPrice),
                    Compare = (x, y) => x.TargetPrice.CompareTo(y.TargetPrice)
                },
                new ReportColumn
                {
                    ID = "Open",
                    Title = EvlaLia.Extentions.Translate( "Open", "Open.Price" ),
                    GetContent = order => order.Ticker.FormatPrice(order.OpenPrice),
                    Compare = (x, y) => x.OpenPrice.CompareTo(y.OpenPrice)
                },
                new ReportColumn
                {
                    ID = "Close",
                    Title = EvlaLia.Extentions.Translate( "Close", "Close.Price" ),
                    GetContent = order => order.Ticker.FormatPrice(order.ClosePrice),
                    Compare = (x, y) => x.ClosePrice.CompareTo(y.ClosePrice)
                },
                new ReportColumn
                {
                    ID = "StopLoss",
                    Title = EvlaLia.Extentions.Translate( "Stop Loss" ),
                    GetContent = order => order.Ticker.FormatPrice(order.StopLossPrice),
                    GetBackColor = order => order.WasClosedByStopLoss
                                            ? Program.Settings.DayOrNightStyle
                                              ? Color.LightCoral
                                              : Color.DarkRed
                                            : Program.Settings.DayOrNightStyle
                                              ? Color.White
                                              : Color.Black,
                    Compare = (x, y) => x.StopLossPrice.CompareTo(y.StopLossPrice),
                },
                new ReportColumn
                {
                    ID = "TakeProfit",
                    Title = EvlaLia.Extentions.Translate( "Take Profit" ),
                    GetContent = order => order.Ticker.FormatPrice(order.TakeProfitPrice),
                    GetBackColor = order => order.WasClosedByTakeProfit
                                            ? Program.Settings.DayOrNightStyle
                                              ? Color.LightGreen
                                              : Color.DarkGreen
                                            : Program.Settings.DayOrNightStyle
                                              ? Color.White
                                              : Color.Black,
                    Compare = (x, y) => x.TakeProfitPrice.CompareTo(y.TakeProfitPrice)
                },
                new ReportColumn
                {
                    ID = "Commission",
                    Title = EvlaLia.Extentions.Translate( "Commission" ),
                    GetContent = order => order.Commission != 0
                                          ? Format.FormatMoney( order.Commission, Simulation.Account.CurrencyFormatting )
                                          : "",
                    Compare = (x, y) => x.Commission.CompareTo(y.Commission)
                },
                new ReportColumn
                {
                    ID = "Swap",
                    Title = EvlaLia.Extentions.Translate( "Swap" ),
                    GetContent = order => order.Swap != 0
                                          ? Format.FormatMoney( order.Swap, Simulation.Account.CurrencyFormatting )
                                          : "",
                    Compare = (x, y) => x.Swap.CompareTo(y.Swap)
                },
                new ReportColumn
                {
                    ID = "ProfitPps",
                    Title = EvlaLia.Extentions.Translate( "Profit" ) + ", " + EvlaLia.Extentions.Translate( "pps" ),
                    GetContent = order => order.WasOpen
                                          ? order.ProfitPips.ToString()
                                          : "",
                    Compare = (x, y) => x.ProfitPips.CompareTo(y.ProfitPips)
                },
                new ReportColumn
                {
                    ID = "MaxProfitPps",
                    Title = EvlaLia.Extentions.Translate( "Max Profit" ) + ", " + EvlaLia.Extentions.Translate( "pps" ),
                    GetContent = order => order.WasOpen
                                          ? order.MaxProfitPips.ToString()
                                          : "",
                    Compare = (x, y) => x.MaxProfitPips.CompareTo(y.MaxProfitPips)
                },
                new ReportColumn
                {
                    ID = "MaxLossPps",
                    Title = EvlaLia.Extentions.Translate( "Max Loss" ) + ", " + EvlaLia.Extentions.Translate( "pps" ),
                    GetContent = order => order.WasOpen
                                          ? order.MaxLossPips.ToString()
                                          : "",
                    Compare = (x, y) => x.MaxLossPips.CompareTo(y.MaxLossPips)
                },
                new ReportColumn
                {
                    ID = "ProfitMoney",
                    Title = EvlaLia.Extentions.Translate( "Profit, $" ),
                    GetContent = order => order.WasOpen
                                          ? Format.FormatMoney( order.Profit, Simulation.Account.CurrencyFormatting )
                                          : "",
                    Compare = (x, y) => x.Profit.CompareTo(y.Profit)
                },
            };
            // ShowContextMenu supplies the order and a point; a double-click on an order opens it
            // on a chart.
            listControl.ShowContextMenu += OnContextMenu;
            listControl.OrderDoubleClick += OnOrderDoubleClick;
            ReportMenu.AddShortcuts();

            menuItem_Comment.Image = Program.Icons["Comments"];
            menuItem_ShowOrderOnChart.Image = Program.Icons["Target"];
        }

        #endregion
        #region Properties

        /// <summary>
        /// The setter refreshes the list at once through OnSimulationUpdated, so assigning null
        /// empties it.
        /// </summary>
        public override EvlaLia.Data.Simulations.Simulation
            Simulation
        {
            get
            {
                return _simulation;
            }
            set
            {
                _simulation = value;
                OnSimulationUpdated();
            }
        }
        private EvlaLia.Data.Simulations.Simulation
            _simulation;

        #endregion

        #region Event Handling

        /// <summary>
        /// Rebinds listControl to the current simulation, either from the Simulation setter or from
        /// a direct call.
        /// </summary>
        public override void OnSimulationUpdated()
        {
            // Both Simulation and its Account must exist; otherwise the else branch shows an empty
            // list and blank status lines.
            if( Simulation != null
                &&
                Simulation.Account != null )
            {
                var account = Simulation.Account;

                // The status lines are delegates, so the balance is read each time the control
                // evaluates them. For example, an initial balance of 1000 and a balance of 1150
                // give a profit of 150 and a ratio of 0.15 for FormatPercents.
                listControl.StatusLineLeft =
                    () =>
                    Format.R( EvlaLia.Extentions.Translate( "Initial Balance: {0} Balance: {1} Profit: {2} ({3})" ),
                              Format.FormatMoney( account.InitialBalance, Simulation.Account.CurrencyFormatting ),
                              Format.FormatMoney( account.Balance, Simulation.Account.CurrencyFormatting ),
                              Format.FormatMoney( account.Balance - account.InitialBalance, Simulation.Account.CurrencyFormatting ),
                              Format.FormatPercents( ( account.Balance - account.InitialBalance ) / account.InitialBalance ) );

                listControl.StatusLineRight =
                    () =>
                    Format.FormatMoney( account.Balance - account.InitialBalance, Simulation.Account.CurrencyFormatting );

                // Only the account's closed orders are handed over, which agrees with the top
                // filter.
                listControl.Orders = account.Orders.Closed;
            }
            else
            {
                // An empty array rather than null, the same value InitializeComponent starts with.
                listControl.Orders = new Order[ 0 ];
                listControl.StatusLineLeft = () => "";
                listControl.StatusLineRight = () => "";
            }
        }

        /// <summary>
        /// Shows the menu at e.Value2, relative to listControl. The order in e.Value is not used,
        /// because the menu items act on listControl.SelectedOrder.
        /// </summary>
        private void OnContextMenu( object sender, EventArgs<EvlaLia.Data.Simulations.Accounts.Order, System.Drawing.Point> e )
		{
            contextMenu.Show( listControl, e.Value2 );
		}

        void OnOrderDoubleClick( object sender, EventArgs<Order> args )
        {
            ShowOrder( args.Value );
        }

        /// <summary>
        /// Opens a bar chart for the order's ticker and marks the order on it. It does nothing for
        /// null and skips the marking when ShowBarChart returns null.
        /// </summary>
        void ShowOrder( EvlaLia.Data.Simulations.Accounts.Order order )
        {
            if( order == null )
                return;

            var chart = Extentions.ShowBarChart( order.Ticker, true, true, true );

            if( chart != null )
            {
                chart.ShowOrder( order );
            }

            // Puts focus back on the list after the chart is shown.
            listControl.Focus();
        }

        /// <summary>
        /// Click handler for Show Order on Chart; with no selected order nothing happens.
        /// </summary>
        void OnShowOrder( object sender, EventArgs e )
        {
            if( listControl.SelectedOrder != null )
                ShowOrder( listControl.SelectedOrder );
        }

        /// <summary>
        /// Edits the selected order's comment in a TextDialog; with no selection it returns before
        /// creating the dialog.
        /// </summary>
        void OnOrderComment( object sender, EventArgs e )
        {
            var order = listControl.SelectedOrder;
            if( order == null )
                return;

            var d = new TextDialog
            {
                Title = "#" + order.ID.ToString() + " " + EvlaLia.Extentions.Translate( "Comment" ),
                Value = order.Comment,
                MoveCaretToTheEnd = true,
            };

            try
            {
                if( d.ShowDialog() != DialogResult.OK )
                    return;

                // The assignment and the commit happen inside one transaction on the order's
                // simulation.
                using( var t = order.Simulation.BeginTransaction() )
                {
                    order.Comment = d.Value;
                    t.Commit();
                }
            }
            finally
            {
                // Runs on both the cancel return and the committed path.
                d?.Dispose();
            }

        }

        /// <summary>
        /// Hides the chart and comment items while nothing is selected, then lets the base class
        /// update the rest.
        /// </summary>
        public override void UpdateUI()
        {
            menuItem_ShowOrderOnChart.Visible =
	            listControl.SelectedOrder != null;

            menuItem_Comment.Visible =
                listControl.SelectedOrder != null;

            base.UpdateUI();
        }

        void OnReportsMenuOpening( object sender, EventArgs e )
        {
            // ReportMenu fills the Reports dropdown from its current item collection each time the
            // dropdown opens.
            ReportMenu.OnOpening( menuItem_Reports.DropDown.Items );
        }

        /// <summary>
        /// Applies the same visibility rule as UpdateUI before showing the menu, so a right-click
        /// with no selection offers only Reports and Columns.
        /// </summary>
        private void listControl_MouseDown( object sender, MouseEventArgs e )
        {
            if( e.Button == MouseButtons.Right )
            {
                menuItem_ShowOrderOnChart.Visible =
    	            listControl.SelectedOrder != null;

                menuItem_Comment.Visible =
                    listControl.SelectedOrder != null;

                // The point is taken relative to the window. listControl fills the client area
                // from (0,0), so e.Location from the list lands at the same spot.
                contextMenu.Show( this, e.Location );
            }
        }

        /// <summary>
        /// A column is visible unless its ID is listed in HiddenHistoryColumns, so a column with no
        /// entry there starts visible.
        /// </summary>
        bool IsColumnVisible( ReportColumn column )
        {
            return !Program.Settings.HiddenHistoryColumns.Contains( column.ID );
        }

        private void menuItem_Columns_DropDownOpening( object sender, EventArgs e )
        {
            // Clearing also removes the separator added in InitializeComponent. The list is then
            // rebuilt from the current columns each time it opens, so the check marks match the
            // settings.
            menuItem_Columns.DropDownItems.Clear();

            foreach( var column in listControl.Columns )
            {
                var item =
                    new ToolStripMenuItem( column.Title )
                    {
                        Checked = IsColumnVisible( column )
                    };
                // The click decides by reading visibility again rather than the item's Checked
                // value; for example, clicking a visible column adds its ID and hides it.
                item.Click += ( o, args ) =>
                {
                    if( IsColumnVisible( column ) )
                        Program.Settings.HiddenHistoryColumns.Add( column.ID );
                    else
                        Program.Settings.HiddenHistoryColumns.Remove( column.ID );

                    listControl.UpdateColumns();
                };
                menuItem_Columns.DropDownItems.Add( item );
            }

            menuItem_Columns.DropDownItems.Add( new ToolStripSeparator() );
            var item_showall = menuItem_Columns.DropDownItems.Add( EvlaLia.Extentions.Translate( "Show All" ) );
            item_showall.Image = Program.Icons[ "Blank" ];
            // Show All removes the ID of every current column from the hidden list; entries for
            // IDs outside these columns stay.
            item_showall.Click += ( o, args ) =>
                                  {
                                      foreach( var column in listControl.Columns )
                                          Program.Settings.HiddenHistoryColumns.Remove( column.ID );

                                      listControl.UpdateColumns();
                                  };
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Disposing components also disposes contextMenu, and base.Dispose runs in every case.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Creates the controls with designer defaults. The constructor later replaces the empty
        /// Columns, the Text and the menu images, and OnSimulationUpdated replaces the empty
        /// Orders. The item Tags and the MouseDown hook for right-clicks are set only here.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Window_History));
            contextMenu = new System.Windows.Forms.ContextMenuStrip(components);
            menuItem_ShowOrderOnChart = new System.Windows.Forms.ToolStripMenuItem();
            menuItem_Comment = new System.Windows.Forms.ToolStripMenuItem();
            menuItem_Reports = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            menuItem_Columns = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            listControl = new EvlaLia.Windows.Controls.OrderListControl();
            contextMenu.SuspendLayout();
            SuspendLayout();
            // 
            // contextMenu
            // 
            contextMenu.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)204));
            contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { menuItem_ShowOrderOnChart, menuItem_Comment, menuItem_Reports, menuItem_Columns });
            contextMenu.Name = "contextMenu";
            contextMenu.Size = new System.Drawing.Size(277, 92);
            // 
            // menuItem_ShowOrderOnChart
            // 
            menuItem_ShowOrderOnChart.Name = "menuItem_ShowOrderOnChart";
            menuItem_ShowOrderOnChart.ShortcutKeyDisplayString = "DoubleClick";
            menuItem_ShowOrderOnChart.Size = new System.Drawing.Size(276, 22);
            menuItem_ShowOrderOnChart.Tag = "History.Menu.ShowOrderOnShart";
            menuItem_ShowOrderOnChart.Text = "Show Order on Chart";
            menuItem_ShowOrderOnChart.Click += new System.EventHandler(OnShowOrder);
            // 
            // menuItem_Comment
            // 
            menuItem_Comment.Name = "menuItem_Comment";
            menuItem_Comment.Size = new System.Drawing.Size(276, 22);
            menuItem_Comment.Tag = "History.Menu.Comment";
            menuItem_Comment.Text = "Comment";
            menuItem_Comment.Click += new System.EventHandler(OnOrderComment);
            // 
            // menuItem_Reports
            // 
            menuItem_Reports.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { toolStripMenuItem1 });
            menuItem_Reports.Name = "menuItem_Reports";
            menuItem_Reports.Size = new System.Drawing.Size(276, 22);
            menuItem_Reports.Tag = "History.Menu.Reports";
            menuItem_Reports.Text = "Reports";
            menuItem_Reports.DropDownOpening += new System.EventHandler(OnReportsMenuOpening);
            // 
            // toolStripMenuItem1
            // 
            toolStripMenuItem1.Name = "toolStripMenuItem1";
            toolStripMenuItem1.Size = new System.Drawing.Size(57, 6);
            // 
            // menuItem_Columns
            // 
            menuItem_Columns.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { toolStripSeparator1 });
            menuItem_Columns.Name = "menuItem_Columns";
            menuItem_Columns.Size = new System.Drawing.Size(276, 22);
            menuItem_Columns.Tag = "History.Menu.Columns";
            menuItem_Columns.Text = "Columns";
            menuItem_Columns.DropDownOpening += new System.EventHandler(menuItem_Columns_DropDownOpening);
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new System.Drawing.Size(57, 6);
            // 
            // listControl
            // 
            listControl.BackColor = System.Drawing.Color.Black;
            listControl.Columns = new ReportColumn[0];
            listControl.Dock = System.Windows.Forms.DockStyle.Fill;
            listControl.ForeColor = System.Drawing.Color.White;
            listControl.Location = new System.Drawing.Point(0, 0);
            listControl.Name = "listControl";
            listControl.Orders = new EvlaLia.Data.Simulations.Accounts.Order[0];
            listControl.Size = new System.Drawing.Size(897, 250);
            listControl.TabIndex = 1;
            listControl.MouseDown += new System.Windows.Forms.MouseEventHandler(listControl_MouseDown);
            // 
            // Window_History
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.Color.Black;
            ClientSize = new System.Drawing.Size(897, 250);
            Controls.Add(listControl);
            ForeColor = Color.White;
            Icon = (Icon)resources.GetObject("$this.Icon");
            Name = "Window_History";
            Tag = "Window.History";
            Text = "History";
            contextMenu.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
