/*
 * Every property reads straight from the simulation's account and writes through Change, which
 * opens a transaction, applies the assignment and commits. The attributes give each property the
 * key, label and limits the editor shows. SDI.New fills a fresh simulation by copying
 * SettingsProperties into this class through ObjectProperties.Copy. The account is looked up
 * through Simulation.Account on each access rather than held.
 */
using System;
using EvlaLia.Data.Simulations;
using EvlaLia.Data.Simulations.Accounts;
using EvlaLia.Windows.Editors.Attributes;

namespace EvlaLia.Windows
{
	/// <summary>
	/// Exposes the account terms of one simulation to a property editor, under the same keys and
	/// labels as the defaults in SettingsProperties. Reads come from the account; each committed
	/// change is written inside its own simulation transaction, so it is stored with the simulation
	/// at its current time.
	/// </summary>
	public class SimulationProperties
	{
		/// <summary>
		/// This is the only state; every read and write goes through it.
		/// </summary>
		readonly Simulation Simulation;

		public SimulationProperties(Simulation simulation)
		{
			Simulation = simulation;
		}

		Account Account => Simulation.Account;

		/// <summary>
		/// Commit runs only after the change returns. If the change throws, the using block
		/// disposes the transaction without reaching Commit.
		/// </summary>
		void Change(Action<Account> change)
		{
			using (var transaction = Simulation.BeginTransaction())
			{
				change(Account);
				transaction.Commit();
			}
		}

		[StringProperty("Currency", "Account currency")]
		public string Currency
		{
			get { return Account.Currency; }
			set { Change(x => x.Currency = value); }
		}

		[StringProperty("CurrencyFormatting", "Account currency formatting")]
		public string CurrencyFormatting
		{
			get { return Account.CurrencyFormatting; }
			set { Change(x => x.CurrencyFormatting = value); }
		}

		/// <summary>
		/// The balance moves by the same amount, so the profit made so far stays what it was.
		/// </summary>
		[DoubleProperty("InitialBalance", "Initial account balance")]
		public double InitialBalance
		{
			get { return Account.InitialBalance; }
			set
			{
				Change(x =>
				{
					// The difference must be taken before InitialBalance is overwritten. For
					// example, with an initial balance of 10000 and a balance of 10500, setting
					// 20000 adds 10000, giving a balance of 20500 and the same 500 profit.
					x.Balance += value - x.InitialBalance;
					x.InitialBalance = value;
				});
			}
		}

		/// <summary>
		/// MinValue = 1 keeps the leverage at least 1:1 in the editor.
		/// </summary>
		[IntProperty("Leverage", "Leverage (1:X)", true, MinValue = 1)]
		public int Leverage
		{
			get { return Account.Leverage; }
			set { Change(x => x.Leverage = value); }
		}

		[IntProperty("MinStopDistance", "Minimum stop distance from the current price, pps", true, MinValue = 1)]
		public int MinStopDistance
		{
			get { return Account.MinStopDistance; }
			set { Change(x => x.MinStopDistance = value); }
		}

		[DoubleProperty("MinLotSize", "Minimum lot size", MinValue = 0.001)]
		public double MinLotSize
		{
			get { return Account.MinLotSize; }
			set { Change(x => x.MinLotSize = value); }
		}

		[IntProperty("MinLimitOrderDistance", "Minimum limit/stop order distance from the current price, pps", true, MinValue = 1)]
		public int MinLimitOrderDistance
		{
			get { return Account.MinLimitOrderDistance; }
			set { Change(x => x.MinLimitOrderDistance = value); }
		}

		/// <summary>
		/// A percentage that the editor limits to the range 1 to 100.
		/// </summary>
		[DoubleProperty("MarginCallLevel", "Margin call level, %", MinValue = 1, MaxValue = 100)]
		public double MarginCallLevel
		{
			get { return Account.MarginCallLevel; }
			set { Change(x => x.MarginCallLevel = value); }
		}

		[DoubleProperty("DefaultLotSize", "Default lot size", MinValue = 1)]
		public double DefaultLotSize
		{
			get { return Account.DefaultLotSize; }
			set { Change(x => x.DefaultLotSize = value); }
		}

		[TextProperty("CustomLotSizes", "Custom lot sizes (one per line)")]
		public string CustomLotSizes
		{
			get { return Account.CustomLotSizes; }
			set { Change(x => x.CustomLotSizes = value); }
		}

		[TextProperty("Swaps", "Swaps, pps")]
		public string Swaps
		{
			get { return Account.Swaps; }
			set { Change(x => x.Swaps = value); }
		}

		[DoubleProperty("CommissionPerMillion", "Commission per 1,000,000 units")]
		public double CommissionPerMillion
		{
			get { return Account.CommissionPerMillion; }
			set { Change(x => x.CommissionPerMillion = value); }
		}

		/// <summary>
		/// The minimum and maximum are separate properties; neither setter reads the other.
		/// </summary>
		[IntProperty("MinSlippage", "Slippage min, pps", true)]
		public int MinSlippage
		{
			get { return Account.MinSlippage; }
			set { Change(x => x.MinSlippage = value); }
		}

		[IntProperty("MaxSlippage", "Slippage max, pps", true)]
		public int MaxSlippage
		{
			get { return Account.MaxSlippage; }
			set { Change(x => x.MaxSlippage = value); }
		}

		/// <summary>
		/// The property name differs from the account field. The attribute key is the one that
		/// matches SettingsProperties.
		/// </summary>
		[IntProperty("DynamicSlippageRatio", "Dynamic slippage ratio, %", true)]
		public int DynamicSlippage
		{
			get { return Account.DynamicSlippageRatio; }
			set { Change(x => x.DynamicSlippageRatio = value); }
		}
	}
}
