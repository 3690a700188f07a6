/*
 * Builds the right-click menu for one order, choosing its items from the order's state at
 * construction: closed orders get only the Comment item, and open or pending orders get edit,
 * close and stop-management actions. Each action changes the order inside a simulation transaction
 * and commits it. The close actions then raise a simulation update and show an error dialog if
 * closing fails. Preset partial-close volumes and trailing-stop levels are read from
 * newline-separated settings text, which the user can edit from the menu.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Simulations.Accounts;
using EvlaLia.Windows.Common;
using EvlaLia.Windows.Forms;
using EvlaLia.Windows.Forms.Dialogs;

namespace EvlaLia.Windows.Controls
{
	public class OrderMenu : ContextMenuStrip
	{
		public readonly Order Order;

		public OrderMenu(Order order)
		{
			// A null order is rejected at once, so every handler below may use Order without
			// checking it.
			Order = order ?? throw new NullReferenceException("Null order");

			Initialize();

			this.SetDPI();
			this.SetStyle();
		}

		private void Initialize()
		{
			// A price of 0 stands for "not set", which is the same value the clear handlers write.
			if (Order.StopLossPrice != 0 && !Order.IsClosed)
			{
				var menuItem = new ToolStripMenuItem("Clear Stop Loss".Translate(), Program.Icons["DeleteGray"]);
				menuItem.Click += OnClearStopLoss;
				Items.Add(menuItem);
			}

			if (Order.TakeProfitPrice != 0 && !Order.IsClosed)
			{
				var menuItem = new ToolStripMenuItem("Clear Take Profit".Translate(), Program.Icons["DeleteGray"]);
				menuItem.Click += OnClearTakeProfit;
				Items.Add(menuItem);
			}

			if (CanMoveStopLossToBreakeven)
			{
				var menuItem = new ToolStripMenuItem("Move SL to breakeven".Translate(), Program.Icons["Breakeven"]);
				menuItem.Click += MoveSLtoBreakevenOnClick;
				Items.Add(menuItem);
			}

			if (!Order.IsClosed)
			{
				var menuItem = new ToolStripMenuItem("Edit".Translate(), Program.Icons["Edit"]);
				menuItem.Click += OnEdit;
				Items.Add(menuItem);
			}

			{
				// This item has no condition, so closed orders can still be commented.
				var menuItem = new ToolStripMenuItem("Comment".Translate(), Program.Icons["Comments"]);
				menuItem.Click += OnComment;
				Items.Add(menuItem);
			}

			if (!Order.IsClosed)
			{
				Items.Add(TrailingStopMenuItem);
			}

			if (!Order.IsClosed)
			{
				var menuItem = new ToolStripMenuItem("Close".Translate(), Program.Icons["Delete"]);
				menuItem.Click += OnClose;
				Items.Add(menuItem);
			}

			// Partial close is offered only for live positions, since pending orders hold no
			// volume to reduce.
			if (!Order.IsPending && !Order.IsClosed)
			{
				var partialCloseMenuItem = new ToolStripMenuItem("Partially Close".Translate(), Program.Icons["Delete"]);
				// Each settings line is trimmed, blank lines are dropped, and only whole numbers
				// or percentages are kept; the raw text becomes the item label and is parsed again
				// when clicked.
				foreach(string level in Program.Settings.CloseVolumes.SplitWithoutEmptyEntries("\n").Select(x => x.Trim()).Where(x => x.HasValue()).Where(x => x.IsInt32() || x.IsPercents()))
				{
					partialCloseMenuItem.DropDownItems.Add(level).Click += (object sender, EventArgs args) =>
					{
						try
						{
							// A whole-number line is taken directly as a count of lots.
							double lotSize = level.ToDouble();
							if (level.IsPercents())
							{
								double percents = level.ToPercents();
								// Order.Size divided by the account lot size gives lots held, so
								// Size 300000 with lot size 100000 is 3 lots, and a ToPercents
								// result of 0.5 would make 1.5 lots.
								lotSize = Order.Size / Order.Account.GetLotSize(Order.Ticker.Name) * percents;
								// The result is raised to at least the account minimum lot and
								// then snapped to the decimal precision of that minimum.
								lotSize = Math.Max(lotSize, Order.Account.MinLotSize);
								byte precision = Price.GetPrecision(Order.Account.MinLotSize);
								lotSize = Price.ToDouble(Price.ToInt64(lotSize, precision), precision);
							}

							using (var tran = Order.Simulation.BeginTransaction())
							{
								// Lots are converted back to size units before CloseOrder is
								// called.
								Order.Account.CloseOrder(Order, lotSize * Order.Account.GetLotSize(Order.Ticker.Name));
								tran.Commit();
							}

							// The update is raised only after a successful commit; any exception
							// skips it and reaches the error dialog instead.
							Order.Database.Simulation.RaiseUpdated();
						}
						catch (Exception e)
						{
							e.Message.ErrorDialog("Can't close order".Translate());
						}
					};
				}
				partialCloseMenuItem.DropDownItems.Add(new ToolStripSeparator());
				var partialCloseEditDropDownmenuItem = new ToolStripMenuItem("edit...".Translate(), Program.Icons["Edit"]);
				partialCloseEditDropDownmenuItem.Click += (object sender, EventArgs args) =>
				{
					var dialog = new TextDialog();
					dialog.Title = "Close Volumes".Translate();
					// Settings store bare \n line breaks, but the text box needs \r\n; the reverse
					// replace on OK keeps the stored form.
					dialog.Value = Program.Settings.CloseVolumes.Replace("\n", "\r\n");
					using (dialog)
					{
						if (dialog.ShowDialog() == DialogResult.OK)
						{
							Program.Settings.CloseVolumes = dialog.Value.Replace("\r\n", "\n");
						}
					}
				};
				partialCloseMenuItem.DropDownItems.Add(partialCloseEditDropDownmenuItem);
				Items.Add(partialCloseMenuItem);
			}
		}

		private void OnComment(object sender, EventArgs eventArgs)
		{
			using (var dialog = new TextDialog { Title = "#" + Order.ID + " " + "Comment".Translate(), Value = Order.Comment, MoveCaretToTheEnd = true })
			{
				// Cancelling returns before a transaction is opened, so the comment stays
				// unchanged.
				if (dialog.ShowDialog() != DialogResult.OK) { return; }

				using (var tran = Order.Simulation.BeginTransaction())
				{
					Order.Comment = dialog.Value;
					tran.Commit();
				}
			}
		}

		private bool CanMoveStopLossToBreakeven
		{
			get
			{
				if (!Order.IsOpen) { return false; }

				// BreakevenStopLoss is an integer price in the ticker's precision units; if the
				// stop is already at least that far from the open price, there is nothing to move.
				if (Order.StopLossDistanceFromOpenPrice >= Program.Settings.BreakevenStopLoss)
				{
					return false;
				}

				var distance = Price.ToDouble(Program.Settings.BreakevenStopLoss, Order.Ticker.Precision);
				// For a long order the new stop sits above the open price, and for a short order
				// it sits below it.
				var stopLossPrice = Order.OpenPrice + (Order.IsLong ? distance : -distance);
				// Levels that the order rejects, for example one on the wrong side of the current
				// price, hide the item.
				if (!Order.IsValidStopLossPrice(stopLossPrice))
				{
					return false;
				}

				return true;
			}
		}

		private void MoveSLtoBreakevenOnClick(object sender, EventArgs eventArgs)
		{
			// The condition is checked again because the order may have changed between building
			// the menu and the click.
			if (CanMoveStopLossToBreakeven)
			{
				using (var tran = Order.Simulation.BeginTransaction())
				{
					// note: some *important* details are ignored, e.g. commission
					var distance = Price.ToDouble(Program.Settings.BreakevenStopLoss, Order.Ticker.Precision);
					Order.StopLossPrice = Order.OpenPrice + (Order.IsLong ? distance : -distance);
					tran.Commit();
					MainForm.Current.RaiseSimulationUpdated();
				}
			}
		}

		public void OnEdit(object sender, EventArgs e)
		{
			Order.Ticker.ShowBarChart(true, true, true).EditOrder(Order);
		}

		private void OnClose(object sender, EventArgs e)
		{
			try
			{
				using (var tran = Order.Simulation.BeginTransaction())
				{
					// Passing the full Size closes the whole order, unlike the partial-close
					// items.
					Order.Account.CloseOrder(Order, Order.Size);
					tran.Commit();
				}

				Order.Database.Simulation.RaiseUpdated();
			}
			catch (Exception ex)
			{
				ex.Message.ErrorDialog("Can't close order".Translate());
			}
		}

		private void OnClearTakeProfit(object sender,  EventArgs eventArgs)
		{
			using (var tran = Order.Simulation.BeginTransaction())
			{
				// Unlike the close handlers, neither clear handler raises a simulation update.
				Order.TakeProfitPrice = 0;
				tran.Commit();
			}
		}

		private void OnClearStopLoss(object sender, EventArgs eventArgs)
		{
			using (var tran = Order.Simulation.BeginTransaction())
			{
				Order.StopLossPrice = 0;
				tran.Commit();
			}
		}

		/// <summary>
		/// Each read builds a new item, so checkmarks reflect the order's trailing level at that
		/// moment.
		/// </summary>
		private ToolStripMenuItem TrailingStopMenuItem
		{
			get
			{
				var menuItem = new ToolStripMenuItem("Trailing Stop".Translate())
				{
					DropDown = new ContextMenuStrip(),
				};
				menuItem.DropDown.SetDPI();
				menuItem.DropDown.SetStyle();

				var noneMenuItem = new ToolStripMenuItem("none".Translate());
				noneMenuItem.Click += (object sender, EventArgs args) => { Order.TrailingStopLevel = 0; };
				// Level 0 means no trailing stop, so "none" is checked whenever no level is set.
				noneMenuItem.Checked = Order.TrailingStopLevel == 0;
				menuItem.DropDown.Items.Add(noneMenuItem);


				// Only whole-number lines are accepted here; percentages are ignored.
				foreach (string level in Program.Settings.TrailingStopLevels.SplitWithoutEmptyEntries("\n").Select(x => x.Trim()).Where(x => x.HasValue()).Where(x => x.IsInt32()))
				{
					var levelMenuItem = new ToolStripMenuItem(level);
					levelMenuItem.Click += (object sender, EventArgs args) => { Order.TrailingStopLevel = level.ToInt32(); };
					levelMenuItem.Checked = Order.TrailingStopLevel == level.ToInt32();
					menuItem.DropDown.Items.Add(levelMenuItem);
				}

				menuItem.DropDown.Items.Add(new ToolStripSeparator());
				var editMenuItem = new ToolStripMenuItem("Edit".Translate()) { Image = Program.Icons["Edit"] };
				editMenuItem.Click += (object sender, EventArgs args) =>
				{
					var dialog = new TextDialog();
					dialog.Title = "Trailing Stop Levels".Translate();
					dialog.Value = Program.Settings.TrailingStopLevels.Replace("\n", "\r\n");
					using (dialog)
					{
						if (dialog.ShowDialog() == DialogResult.OK)
						{
							// Saved levels appear only when a menu is built next, not in the one
							// that is open.
							Program.Settings.TrailingStopLevels = dialog.Value.Replace("\r\n", "\n");
						}
					}
				};
				menuItem.DropDown.Items.Add(editMenuItem);

				return menuItem;
			}
		}
	}
}
